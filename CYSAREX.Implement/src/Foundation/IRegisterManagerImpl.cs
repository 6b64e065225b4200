using System;

namespace CYSAREX.Foundation
{
    /// <summary>
    /// A register manager implementation; disposing it drops its manager and callback.
    /// </summary>
    public interface IRegisterManagerImpl : IDisposable
    {
    }
}
