using System.Reflection;
using CYSAREX.Implement;
using Xunit;

namespace UltData.Tests.Implement
{
    public class RegisterManagerImplTests
    {
        private class Manager : CYSAREX.Foundation.IRegisterManager
        {
        }

        private class Impl : RegisterManagerImpl
        {
            public void Release(bool disposeMarshal) => Dispose(disposeMarshal);
        }

        /// <summary>
        /// Both fields are private to RegisterManagerImpl, so they are read and set by name;
        /// renaming either makes these lookups null and the test fail.
        /// </summary>
        private static readonly FieldInfo ManagerField = typeof(RegisterManagerImpl).GetField("m_pRegisterManager", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo CallbackField = typeof(RegisterManagerImpl).GetField("m_callBack", BindingFlags.NonPublic | BindingFlags.Instance);

        private static Impl Held()
        {
            var impl = new Impl();
            ManagerField.SetValue(impl, new Manager());
            CallbackField.SetValue(impl, 42L);
            return impl;
        }

        [Fact]
        public void DisposeDropsTheManagerAndCallbackOnlyWhenAskedTo()
        {
            var kept = Held();
            // Dispose(false) leaves both the manager and the callback value in place.
            kept.Release(false);
            Assert.NotNull(ManagerField.GetValue(kept));
            Assert.Equal(42L, CallbackField.GetValue(kept));

            var dropped = Held();
            // The public Dispose clears both: the manager becomes null and the callback 0.
            dropped.Dispose();
            Assert.Null(ManagerField.GetValue(dropped));
            Assert.Equal(0L, CallbackField.GetValue(dropped));
        }
    }
}
