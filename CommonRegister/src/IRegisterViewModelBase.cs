/*
 * Declares settable callback properties through which a view model reports an operation's start,
 * communication, progress, end and result, each passing along the affected ViewDataBase.
 */
using System;
using CommonRegister.Enums;
using CommonRegister.Models;

namespace CommonRegister.ViewModels
{
    internal interface IRegisterViewModelBase
    {
        #region events

        Action<EnumCommonRegisterOperateType, VMArg<object, bool>, ViewDataBase> VMActionProcessStartedWithArg { get; set; }
        Action<EnumCommonRegisterOperateType, EventArgs, ViewDataBase> VMActonCommunicate { get; set; }
        Action<EnumCommonRegisterOperateType, RunInfo, ViewDataBase> VMActionProgressUpdated { get; set; }
        Action<EnumCommonRegisterOperateType, ViewDataBase> VMActionProcessEnded { get; set; }
        /// <summary>
        /// Unlike the other callbacks, this one takes a result type instead of an operation type.
        /// </summary>
        Action<EnumResultType, ViewDataBase> VMActionResult { get; set; }

        #endregion
    }
}
