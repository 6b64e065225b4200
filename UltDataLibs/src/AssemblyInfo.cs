using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("UltData.Tests")]
