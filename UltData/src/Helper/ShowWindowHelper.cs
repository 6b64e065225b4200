/*
 * Static entry points for UI code. ShowDialogWin passes its content, title, bottom-menu flag,
 * button tuples and owner unchanged to SingleChildWindow.ShowDialogBox and returns its result.
 * JumpBuyLink forwards its arguments to MenuCommands.JumpLinkBuy along with CoreFunc.None.
 */
using AppService.Core;
using System;
using System.Windows;
using TS.Foundation.Data;
using UltData.Dialogs;
using UltData.Enum;
using UltData.Manager;
using UltData.ViewModels;
using UltData.Views;

namespace UltData.Helper
{
    public class ShowWindowHelper
    {
        public static WindowDialogResult ShowDialogWin(object content, string title,
           bool isShowBottomMenu, Tuple<string, bool> btnCancel, Tuple<string, bool> btnOk,
           Window owner = null)
        {
            return SingleChildWindow.ShowDialogBox(content, title,
                isShowBottomMenu,
                btnCancel, btnOk, owner);
        }

        /// <summary>
        /// Unless the caller says otherwise, this uses a direct jump, with the coupon indirect type
        /// passed along.
        /// </summary>
        public static void JumpBuyLink(ClickBuyType clickBuyType, BuyJumpType buyJumpType = BuyJumpType.Direct, BuyIndirectJumpType buyIndirectJump = BuyIndirectJumpType.ClickBuy_Coupon)
        {
            MenuCommands.JumpLinkBuy(clickBuyType, buyJumpType, buyIndirectJump, CoreFunc.None);
        }
    }
}
