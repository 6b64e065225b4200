/*
 * Disposal for the register manager wrapper: Dispose() takes the release path and suppresses
 * finalization, which zeroes the callback value and drops the held manager reference.
 */
using System;
using CYSAREX.Foundation;
using System.Runtime.InteropServices;

namespace CYSAREX.Implement
{
    public partial class RegisterManagerImpl : IRegisterManagerImpl
    {
        IRegisterManager m_pRegisterManager;

        #region 内存回收
        private void ReleaseReferences()
        {
            m_callBack = 0;
            m_pRegisterManager = null;
        }

        /// <summary>
        /// Only a true argument clears the references; false leaves them untouched.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposeMarshal)
        {
            if (bDisposeMarshal)
            {
                ReleaseReferences();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            //告诉运行库不需要调析构函数，因为已经释放过了
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
