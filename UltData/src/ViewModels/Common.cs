/*
 * Keeps shared static UI state for the data-manager screens and turns item-level check marks into
 * tri-state selections. SetAttachmentsSelect and SetAppDataTypesSelect compute AllSelect, UnSelect
 * or PartSelect for one data-type entry in DataManageVM. They then call SelectAllSelecteCtlType,
 * which rolls every entry that has data up into the header's select-all state and ends in
 * UpdatePrintStatus to enable or disable the print button. Per-message check marks for
 * instant-messaging apps live in IMMessageCheckedStateDic: InitMessageChecked must create it
 * before GetFullChatContentFromDB filters a partly selected chat by it, and ClearMessageChecked
 * discards it. Other helpers route purchase clicks by site and recovery mode, scroll chat views to
 * the bottom and report whether the app is in a history mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeviceProcessor.Enums.Interlayers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using static AppService.Component.Components;
using log4net;
using TS.Common;
using TS.Common.Helper;
using TSCommon;
using TSEmbeddedPurchase.Helpers;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Views.Manager.Kik;
using UltData.Views.Manager.Line;
using UltData.Views.Manager.Message;
using UltData.Views.Manager.Viber;
using UltData.Views.Manager.Whatsapp;
using UltData.Views.Manager.WeChat;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.IMBackRestore;
using UltData.ViewModels.Manager.WeChat;
using UltData.ViewModels.RecoverFromDevice;
using UltData.Views.Content;

namespace UltData.ViewModels
{
    /// <summary>
    /// Every member is static, so the values below are shared by all views and view models that
    /// call into this class rather than held per window.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Used here only by UpdatePrintStatus, to record exceptions it swallows.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("public_class_Common");
        /// <summary>
        /// Maps each IM app to a list of per-message flags indexed by a message's UniqId. It is
        /// null until InitMessageChecked runs and null again after ClearMessageChecked, so readers
        /// must run between those two calls.
        /// </summary>
        public static Dictionary<IMType, List<bool>> IMMessageCheckedStateDic = null;
        public static int WritingDBCount = 0;

        /// <summary>
        /// record caller's mouse position
        /// </summary>
        public static System.Windows.Point recordMousePosition { get; set; } = new System.Windows.Point(0, 0);
        /// <summary>
        /// Read by IsHistoryBackup, and only while the recovery mode is IMBackupRestore; in other
        /// modes its value has no effect there.
        /// </summary>
        public static bool isImHistoryMode { get; set; } = false;
        public static bool IsNeedExecuteSearch = false;
        public static bool IsTrustSuccess = false;
        public static bool IsBackupFailedByCloseApp = false;

        /// <summary>
        /// Derives the header select-all state from the per-type states. Only entries in
        /// DataTypeItems and ThreePartDataTypeItems whose TypeDataCount is above zero are counted,
        /// so types with no data never keep the header from reaching AllSelect or UnSelect.
        /// </summary>
        public static void SelectAllSelecteCtlType()
        {
            var DataManageVMInstance = DataManageVM.Instance;
            // Example: with three built-in types and two third-party types holding data, allCount
            // is 5. Types with zero items are left out of this count and of every count below.
            var allCount = DataManageVMInstance.DataTypeItems.Count(x => x.TypeDataCount > 0) +
                           DataManageVMInstance.ThreePartDataTypeItems.Count(x => x.TypeDataCount > 0);

            DataManageVMInstance.DataTypeItems.Count(x => x.TypeDataCount > 0 && x.SelectedType == DataSelectedType.PartSelect);
            var partSelectedCount = DataManageVMInstance.ThreePartDataTypeItems.Count(x => x.TypeDataCount > 0 && x.SelectedType == DataSelectedType.PartSelect);
            // Uses the same TypeDataCount filter as allCount, so this total can equal allCount
            // exactly when every type with data is fully selected.
            var allSelectedCount = DataManageVMInstance.DataTypeItems.Count(x => x.TypeDataCount > 0 && x.SelectedType == DataSelectedType.AllSelect) +
                                    DataManageVMInstance.ThreePartDataTypeItems.Count(x => x.TypeDataCount > 0 && x.SelectedType == DataSelectedType.AllSelect);

            // Mirrors the AllSelect count for fully cleared types, again over both lists and only
            // for types with data.
            var unSelectedCount = DataManageVMInstance.DataTypeItems.Count(x => x.TypeDataCount > 0 && x.SelectedType == DataSelectedType.UnSelect) +
                                    DataManageVMInstance.ThreePartDataTypeItems.Count(x => x.TypeDataCount > 0 && x.SelectedType == DataSelectedType.UnSelect);
            // With allCount 5, five AllSelect entries give AllSelect and five UnSelect entries
            // give UnSelect. Any mix, such as 3 AllSelect plus 2 UnSelect, or a single PartSelect
            // entry, falls through to PartSelect. When no type has data, allCount and
            // allSelectedCount are both 0, so the first branch wins and the header shows
            // AllSelect.
            if (allCount == allSelectedCount)
            {
                DataManageVM.Instance.SelectAllSelectType = DataSelectedType.AllSelect;
            }
            else if (allCount == unSelectedCount)
            {
                DataManageVM.Instance.SelectAllSelectType = DataSelectedType.UnSelect;
            }
            else
            {
                DataManageVM.Instance.SelectAllSelectType = DataSelectedType.PartSelect;
            }
            // Runs after the header state is set, so the print button reflects the selection just
            // computed.
            UpdatePrintStatus();
        }
        /// <summary>
        /// Recomputes the tri-state selection of the data-type entry that matches the attachment
        /// list now shown, using AttachmentsVM.SelectedAttType and its items' IsChecked values,
        /// then refreshes the header. App attachments (WhatsApp, KakaoTalk, Line, WeChat, Viber)
        /// map to ThreePartDataTypeItems. Messages, Notes, Reminders and Calendar attachments map
        /// to DataTypeItems.
        /// </summary>
        public static void SetAttachmentsSelect()
        {
            // Attachment types with no case here change no entry but still reach the header
            // refresh after the switch.
            switch (AttachmentsVM.Instance.SelectedAttType)
            {
                case SelectedAttachType.Whatsapp:
                    {
                        // Example with 4 items: 4 checked gives AllSelect, 4 unchecked gives
                        // UnSelect, and 1 checked with 3 unchecked gives PartSelect. An empty list
                        // makes totalCount and checkCount both 0, so it is marked AllSelect.
                        int totalCount = AttachmentsVM.Instance.WhatsAppAttachItems.Count;
                        int checkCount = AttachmentsVM.Instance.WhatsAppAttachItems.Count(x => x.IsChecked == true);
                        int unCheckCount = AttachmentsVM.Instance.WhatsAppAttachItems.Count(x => x.IsChecked == false);
                        // The WhatsAppAttachment entry must exist in ThreePartDataTypeItems,
                        // because the result is dereferenced below without a check.
                        var ctlDm = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.WhatsAppAttachment);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
                // Same rule as the WhatsApp case, over KakaoTalkAttachItems and the
                // KakaoTalkAttachment entry.
                case SelectedAttachType.KakaoTalk:
                    {
                        int totalCount = AttachmentsVM.Instance.KakaoTalkAttachItems.Count;
                        int checkCount = AttachmentsVM.Instance.KakaoTalkAttachItems.Count(x => x.IsChecked == true);
                        int unCheckCount = AttachmentsVM.Instance.KakaoTalkAttachItems.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.KakaoTalkAttachment);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
                // Same rule over LineAttachItems and the LineAttachment entry in
                // ThreePartDataTypeItems.
                case SelectedAttachType.Line:
                    {
                        int totalCount = AttachmentsVM.Instance.LineAttachItems.Count;
                        int checkCount = AttachmentsVM.Instance.LineAttachItems.Count(x => x.IsChecked == true);
                        int unCheckCount = AttachmentsVM.Instance.LineAttachItems.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.LineAttachment);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
                // Same rule over WeChatAttachItems and the WeChatAttachment entry.
                case SelectedAttachType.Wechat:
                    {
                        int totalCount = AttachmentsVM.Instance.WeChatAttachItems.Count;
                        int checkCount = AttachmentsVM.Instance.WeChatAttachItems.Count(x => x.IsChecked == true);
                        int unCheckCount = AttachmentsVM.Instance.WeChatAttachItems.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.WeChatAttachment);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
                // Same rule over ViberAttachItems and the ViberAttachment entry.
                case SelectedAttachType.Viber:
                    {
                        int totalCount = AttachmentsVM.Instance.ViberAttachItems.Count;
                        int checkCount = AttachmentsVM.Instance.ViberAttachItems.Count(x => x.IsChecked == true);
                        int unCheckCount = AttachmentsVM.Instance.ViberAttachItems.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.ViberAttachment);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
                // From this case on, the target entry is looked up in DataTypeItems rather than
                // ThreePartDataTypeItems. It must exist there for the same reason as above.
                case SelectedAttachType.Message:
                    {
                        int totalCount = AttachmentsVM.Instance.MessageAttachItems.Count;
                        int checkCount = AttachmentsVM.Instance.MessageAttachItems.Count(x => x.IsChecked == true);
                        int unCheckCount = AttachmentsVM.Instance.MessageAttachItems.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.MessagesAttachment);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
                // Same rule over NotesAttachItems and the NotesAttachment entry in DataTypeItems.
                case SelectedAttachType.Note:
                    {
                        int totalCount = AttachmentsVM.Instance.NotesAttachItems.Count;
                        int checkCount = AttachmentsVM.Instance.NotesAttachItems.Count(x => x.IsChecked == true);
                        int unCheckCount = AttachmentsVM.Instance.NotesAttachItems.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.NotesAttachment);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
                // Same rule over ReminderAttachItems and the RemindersAttachment entry.
                case SelectedAttachType.Reminder:
                    {
                        int totalCount = AttachmentsVM.Instance.ReminderAttachItems.Count;
                        int checkCount = AttachmentsVM.Instance.ReminderAttachItems.Count(x => x.IsChecked == true);
                        int unCheckCount = AttachmentsVM.Instance.ReminderAttachItems.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.RemindersAttachment);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
                // Same rule over CalendarAttachItems and the CalendarsAttachment entry.
                case UltData.ViewModels.Manager.Attachments.SelectedAttachType.Calendar:
                    {
                        int totalCount = AttachmentsVM.Instance.CalendarAttachItems.Count;
                        int checkCount = AttachmentsVM.Instance.CalendarAttachItems.Count(x => x.IsChecked == true);
                        int unCheckCount = AttachmentsVM.Instance.CalendarAttachItems.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.CalendarsAttachment);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
            }
            // Placed after the switch so the header and print button refresh even when no case
            // matched.
            SelectAllSelecteCtlType();
        }
        /// <summary>
        /// Applies the same tri-state rule as SetAttachmentsSelect to app media. The items are the
        /// FilterList of the AppDataItems entry whose AppmediaType matches the selected kind. The
        /// target is the matching AppPhotos, AppVideos, AppAudios or AppDocuments entry in
        /// ThreePartDataTypeItems.
        /// </summary>
        public static void SetAppDataTypesSelect()
        {
            switch (AttachmentsVM.Instance.SelectedAttType)
            {
                case SelectedAttachType.AppPhoto:
                    {
                        // AppDataItems must hold an entry for this media type, since m is read
                        // without a null check. Counts come from FilterList, so only the items
                        // currently in that list decide the state.
                        var m = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppPhoto);
                        int totalCount = m.FilterList.Count;
                        int checkCount = m.FilterList.Count(x => x.IsChecked == true);
                        int unCheckCount = m.FilterList.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.AppPhotos);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
                // Same steps for the AppVideo entry and the AppVideos data type.
                case SelectedAttachType.AppVideo:
                    {
                        var m = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppVideo);
                        int totalCount = m.FilterList.Count;
                        int checkCount = m.FilterList.Count(x => x.IsChecked == true);
                        int unCheckCount = m.FilterList.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.AppVideos);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
                // Same steps for the AppAudio entry and the AppAudios data type.
                case SelectedAttachType.AppAudio:
                    {
                        var m = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppAudio);
                        int totalCount = m.FilterList.Count;
                        int checkCount = m.FilterList.Count(x => x.IsChecked == true);
                        int unCheckCount = m.FilterList.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.AppAudios);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
                // Same steps for the AppDocument entry and the AppDocuments data type.
                case SelectedAttachType.AppDocument:
                    {
                        var m = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppDocument);
                        int totalCount = m.FilterList.Count;
                        int checkCount = m.FilterList.Count(x => x.IsChecked == true);
                        int unCheckCount = m.FilterList.Count(x => x.IsChecked == false);
                        var ctlDm = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.AppDocuments);
                        if (totalCount == checkCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.AllSelect;
                        }
                        else if (unCheckCount == totalCount)
                        {
                            ctlDm.SelectedType = DataSelectedType.UnSelect;
                        }
                        else
                        {
                            ctlDm.SelectedType = DataSelectedType.PartSelect;
                        }
                    }
                    break;
            }
            // Runs even when the selected type is not one of the four app media kinds, so the
            // header is always recomputed.
            SelectAllSelecteCtlType();
        }
        /// <summary>
        /// Scrolls the active chat view's inner ScrollViewer to the bottom for WeChat, Line, Viber,
        /// WhatsApp and Messages views. Any other view type is left untouched.
        /// </summary>
        public static void ScrollToViewEnd()
        {
            if (DataManageVM.Instance.SelectedDataTypeView is WeChatView weChatVew)
            {
                // The ScrollViewer is found by searching the visual tree under the message list.
                // If none is found, the null-conditional call below does nothing.
                var scrollView = VisualTreeHelperEx.GetChildObject<ScrollViewer>(weChatVew.ic_Messages);
                scrollView?.ScrollToBottom();
            }

            if (DataManageVM.Instance.SelectedDataTypeView is LineView lineView)
            {
                var scrollView = VisualTreeHelperEx.GetChildObject<ScrollViewer>(lineView.ic_Messages);
                scrollView?.ScrollToBottom();
            }
            if (DataManageVM.Instance.SelectedDataTypeView is ViberView viberView)
            {
                var scrollView = VisualTreeHelperEx.GetChildObject<ScrollViewer>(viberView.ic_Messages);
                scrollView?.ScrollToBottom();
            }
            if (DataManageVM.Instance.SelectedDataTypeView is WhatsAppView whatsView)
            {
                var scrollView = VisualTreeHelperEx.GetChildObject<ScrollViewer>(whatsView.ic_Messages);
                scrollView?.ScrollToBottom();
            }
            // The Messages view is searched from its list control instead of an ic_Messages
            // element.
            if (DataManageVM.Instance.SelectedDataTypeView is MessageView whatsMessages)
            {
                var scrollView = VisualTreeHelperEx.GetChildObject<ScrollViewer>(whatsMessages.list);
                scrollView?.ScrollToBottom();
            }
        }

        /// <summary>
        /// Creates a fresh dictionary holding an empty flag list for each of the seven IM types,
        /// discarding any earlier check marks. Calling it again is harmless because the dictionary
        /// is replaced rather than added to.
        /// </summary>
        public static void InitMessageChecked()
        {
            IMMessageCheckedStateDic = new Dictionary<IMType, List<bool>>();
            IMMessageCheckedStateDic.Add(IMType.WeChat, new List<bool>());
            IMMessageCheckedStateDic.Add(IMType.WhatsApp, new List<bool>());
            IMMessageCheckedStateDic.Add(IMType.Line, new List<bool>());
            IMMessageCheckedStateDic.Add(IMType.Viber, new List<bool>());
            IMMessageCheckedStateDic.Add(IMType.Instagram, new List<bool>());
            IMMessageCheckedStateDic.Add(IMType.KakaoTalk, new List<bool>());
            IMMessageCheckedStateDic.Add(IMType.Kik, new List<bool>());
        }
        /// <summary>
        /// When the click is not ClickFunctionType.Public, sends a buy-click report tagged with the
        /// current recovery mode. It then opens either the in-app purchase dialog or the external
        /// buy link, depending on the configured site.
        /// </summary>
        public static void BuyProduct(ClickFunctionType clickFunctionType = ClickFunctionType.Public, CoreFunc coreFunc = CoreFunc.None, BuyJumpType buyJump = BuyJumpType.None, BuyIndirectJumpType buyIndirectJump = BuyIndirectJumpType.None)
        {
            // Recovery modes other than the five listed send no report, but the purchase flow
            // below still runs.
            if (clickFunctionType != ClickFunctionType.Public)
            {
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.BuyClick, GALabel.PremiumLabel);
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.BuyClick, GALabel.ItunesLabel);
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.SystemRepair)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.BuyClick, GALabel.SystemRepairLabel);
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.BuyClick, GALabel.iCloudLabel);
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
                {
                    // The label is the selected item's IMType text, or an empty string when
                    // nothing is selected, because interpolating null yields an empty string.
                    var imTypeVM = IMBackRestoreVM.Instance.SelectedItem;
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.BuyClick, $"{imTypeVM?.IMType}");
                }
            }
            // Site is lower-cased before comparing, so the match ignores case. For this site and
            // the next one, the embedded purchase dialog is shown unless EmbeddedPurchaseHelper
            // says to hide it, in which case the buy link opens instead. Both paths return early.
            if (AppConfig.Site.ToLower().Equals("tscn"))
            {
                if (EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)
                {
                    AgentSupportImpl.Instance().JumpLink(ProductLinkType.BuyDevice);
                    return;
                }
                TSChinesePurchaseBaseHelper.ShowPurchaseDialog();
                return;
            }
            if (AppConfig.Site.ToLower().Equals("nxzsw"))
            {
                if (EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)
                {
                    AgentSupportImpl.Instance().JumpLink(ProductLinkType.BuyDevice);
                    return;
                }
                TSChinesePurchaseBaseHelper.ShowPurchaseDialog();
                return;
            }
            // Every site not matched above goes straight to the buy link.
            AgentSupportImpl.Instance().JumpLink(ProductLinkType.BuyDevice);
        }
        /// <summary>
        /// Drops all per-message check marks and requests a garbage collection. InitMessageChecked
        /// must run again before GetFullChatContentFromDB reads a partly selected chat.
        /// </summary>
        public static void ClearMessageChecked()
        {
            IMMessageCheckedStateDic = null;
            FlushMemory();
        }
        /// <summary>
        /// GC.Collect with no arguments performs a blocking full collection on the caller's thread.
        /// </summary>
        public static void FlushMemory()
        {
            GC.Collect();
        }
        /// <summary>
        /// Compares GetSite() with "ts", ignoring case under the current culture. If reading the
        /// site throws, GetSite returns an empty string and this is false.
        /// </summary>
        public static bool IsTsSite
        {
            get
            {
                return GetSite().Equals("ts", StringComparison.CurrentCultureIgnoreCase);
            }
        }
        /// <summary>
        /// Same comparison as IsTsSite, against "ultfone".
        /// </summary>
        public static bool IsUtlfoneSite
        {
            get
            {
                return GetSite().Equals("ultfone", StringComparison.CurrentCultureIgnoreCase);
            }
        }
        /// <summary>
        /// Wraps AppConfig.Site so that any exception while reading it yields an empty string
        /// instead of propagating.
        /// </summary>
        public static string GetSite()
        {
            try
            {
                return AppConfig.Site;
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Enables the print button on SearchContentView only when the selected data type's entry
        /// is not UnSelect. If neither list holds the entry, or the filter view is another type,
        /// nothing changes. Exceptions are logged and swallowed, so the selection handlers that
        /// call this do not see them.
        /// </summary>
        public static void UpdatePrintStatus()
        {
            try
            {
                var curDataType = DataManageVM.Instance.SelectedModel.SwitchType;
                // The entry is looked up first in DataTypeItems, and ThreePartDataTypeItems is
                // tried only when that finds nothing.
                var ctlDm = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == curDataType);
                if (ctlDm == null)
                {
                    ctlDm = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == curDataType);
                }
                if (ctlDm == null)
                {
                    return;
                }
                if (DataManageVM.Instance.DataFileterView is SearchContentView searchContentView)
                {
                    // Example: PartSelect or AllSelect enables the button, and UnSelect disables
                    // it.
                    searchContentView.SetPrintButtonEnable(ctlDm.SelectedType != DataSelectedType.UnSelect);
                }
            }
            catch (Exception ex)
            {
                _logger.Error("UpdatePrintStatus ex: " + ex.ToString());
            }
        }

        /// <summary>
        /// Loads every stored message of one chat through SqliteDBHelper, sorted by SendTime, and
        /// keeps only those the user selected. appType returns the AppType matching the chat's IM
        /// type, or None.
        /// </summary>
        public static List<UltData.ViewModels.Manager.WeChat.MsgModel> GetFullChatContentFromDB(ChatVM cvm, out AppType appType)
        {
            Type tableType = null;
            appType = AppType.None;
            // An IM type outside these seven cases leaves tableType null and appType None, and the
            // null type is passed to the query as is.
            switch (cvm.ImType)
            {
                case IMType.WeChat:
                    tableType = typeof(WeChatMessageModel);
                    appType = AppType.WeChat;
                    break;
                case IMType.WhatsApp:
                    tableType = typeof(WhatsAppMessageModel);
                    appType = AppType.WhatsApp;
                    break;
                case IMType.KakaoTalk:
                    tableType = typeof(KakaoTalkMessageModel);
                    appType = AppType.KakaoTalk;
                    break;
                case IMType.Viber:
                    tableType = typeof(ViberMessageModel);
                    appType = AppType.Viber;
                    break;
                case IMType.Line:
                    tableType = typeof(LineMessageModel);
                    appType = AppType.Line;
                    break;
                case IMType.Instagram:
                    tableType = typeof(InstagramMessageModel);
                    appType = AppType.Instagram;
                    break;
                case IMType.Kik:
                    tableType = typeof(KikMessageModel);
                    appType = AppType.Kik;
                    break;
            }

            // Messages are ordered ascending by SendTime, so the oldest come first, and ToList
            // fixes that order for the filtering below.
            var list = Helper.SqliteDBHelper.Instance.GetMessageListByChatId(cvm.ChatId, tableType).OrderBy(x => x.SendTime).ToList();
            // For PartSelect, each message's flag is read from the checked-state list at index
            // UniqId. Unchecked messages are dropped, and so are messages whose UniqId is past the
            // end of the list. Example: with flags [true, false, true], UniqId 0 and 2 are kept,
            // UniqId 1 is dropped, and UniqId 5 is dropped because 3 > 5 is false.
            if (cvm.SelectedType == DataSelectedType.PartSelect)
            {
                // IMMessageCheckedStateDic must be initialised here. If it has no entry for this
                // IM type, the full sorted list is returned with IsSelected left as loaded.
                if (IMMessageCheckedStateDic.ContainsKey(cvm.ImType))
                {
                    var checkList = IMMessageCheckedStateDic[cvm.ImType];
                    List<UltData.ViewModels.Manager.WeChat.MsgModel> checkedResult = new List<UltData.ViewModels.Manager.WeChat.MsgModel>();
                    foreach (var item in list)
                    {
                        if (checkList.Count > item.UniqId)
                        {
                            item.IsSelected = checkList[item.UniqId];
                            if (item.IsSelected) checkedResult.Add(item);
                        }
                    }
                    // checkedResult keeps the SendTime order because it is filled while walking
                    // the sorted list.
                    list = checkedResult;
                }
            }
            else
            {
                // AllSelect marks every message selected, and UnSelect or any other state marks
                // every message unselected. In both cases the whole list is returned, not just the
                // selected messages.
                var selectStatus = cvm.SelectedType == DataSelectedType.AllSelect ? true : false;
                list.ForEach(x => x.IsSelected = selectStatus);
            }
            return list;
        }

        /// <summary>
        /// Returns true in History mode, follows isImHistoryMode in IMBackupRestore mode, and
        /// returns false in every other mode.
        /// </summary>
        public static bool IsHistoryBackup()
        {
            bool res = false;
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.History)
            {
                res = true;
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
            {
                res = isImHistoryMode;
            }
            return res;
        }
    }
}
