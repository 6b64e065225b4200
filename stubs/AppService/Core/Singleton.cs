// Stand-in for AppService's singleton base: one lazily made instance per type.
using System;

namespace AppService.Core
{
    public class Singleton<T> where T : class, new()
    {
        private static readonly Lazy<T> Instance = new Lazy<T>(() => new T());

        public static T GetInstance() => Instance.Value;
    }
}
