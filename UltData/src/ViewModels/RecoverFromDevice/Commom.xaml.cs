/*
 * Handles parsed WeChat accounts, SMS conversations, calendar events, Messenger entries and
 * contacts that arrive from the analysis library, moving each onto the WPF UI thread with a
 * synchronous Dispatcher.Invoke at Background priority. Each handler builds a view model for the
 * record and adds it to the item list and the filter list of that category's singleton manager
 * view model. It then raises a per-category counter field of this class and writes the totals into
 * the matching DataManageVM entry and into the filter entries typed "0", "1" and "2" (all,
 * deleted, not deleted). It finishes with UpdateMainCheckStatus for the category. On failure it
 * logs the record as JSON and rethrows, and Invoke carries the exception back to the calling
 * thread.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace UltData.ViewModels.RecoverFromDevice {
    public partial class DataSelectVM : AppService.VVM.ViewModelBase, TS.Service.Core.IProgressor, AppService.Core.IHandle<TS.Foundation.Message.iTunesDecrypt.iTunesBackupDecryptBeginMessage>, AppService.Core.IHandle, AppService.Core.IHandle<TS.Foundation.Message.iTunesDecrypt.iTunesBackupDecryptEndMessage>, AppService.Core.IHandle<TS.Foundation.Message.iTunesDecrypt.iTunesBackupDecryptProgressMessage>, AppService.Core.IHandle<TS.Foundation.Message.iTunesDecrypt.iTunesBackupDecryptErrorMessage> {
        /// <summary>
        /// Moves a fully checked node to the indeterminate state (null); nodes that are unchecked
        /// (false) or already indeterminate are left unchanged.
        /// </summary>
        private void UpdateFolderCheckStatus(ViewModels.Manager.Attachments.AttachmentsModelVM attModelVm) {
            if (attModelVm.IsChecked == true) {
                attModelVm.IsChecked = null;
            }
        }

        #region WeChat
        /// <summary>
        /// 微信聊天记录解析
        /// </summary>
        public void Wrap_eventAnalysisWechat(object sender, UltDataLibs.DataAnalysis.StructWechatData data) {
            // Invoke blocks the analysis thread until the lambda has finished on the UI thread, so
            // records are added to the bound collections one at a time and in arrival order.
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() => {
                try {
                    // Accounts with no sessions return before countWeChatAccount is raised, so the
                    // fallback account numbers only count accounts that have chats.
                    if (data.sessions.Count == 0) return;//如果分析结果中没有聊天记录则忽略

                    countWeChatAccount++;
                    ViewModels.Manager.WeChat.ChatListVM model = new ViewModels.Manager.WeChat.ChatListVM(data, Enum.IMType.WeChat);
                    // The label is wx_name if set, otherwise phone, otherwise the localized
                    // "ListView_filter_Account" format filled with the counter; for example, a
                    // third counted account with neither name nor phone gets the format filled
                    // with "3".
                    string filterNumber = string.IsNullOrEmpty(data.wx_name) ? string.IsNullOrEmpty(data.phone) ? string.Format(AppService.Component.Components.LanSer.GetString("ListView_filter_Account"), countWeChatAccount.ToString()) : data.phone : data.wx_name;
                    string md5Unique = data.user_md5;
                    model.UniqueIdentifyCode = md5Unique;
                    // Labels are kept unique in the number filter list, but the account model is
                    // still added below even when its label already exists.
                    if (!ViewModels.Manager.WeChat.WeChatAccountVM.Instance.NumberFiltersItems.Any(x => x.FiterStr.Equals(filterNumber))) {
                        string type = string.Empty;
                        // FiterType "0" marks a label that came from the generated fallback rather
                        // than from a real name or phone.
                        if (string.IsNullOrEmpty(data.wx_name) && string.IsNullOrEmpty(data.phone)) {
                            type = "0";
                        }
                        ViewModels.Manager.WeChat.WeChatAccountVM.Instance.NumberFiltersItems.Add(new ViewModels.Manager.Message.NumberFilterModel() {
                            FiterType = type, FiterStr = filterNumber, AccountIndex = countWeChatAccount.ToString(),
                            SearchCode = md5Unique,
                        });
                    }
                    ViewModels.Manager.WeChat.WeChatAccountVM.Instance.AccountItems.Add(model);
                    ViewModels.Manager.WeChat.WeChatAccountVM.Instance.AccountFileterList.Add(model);
                    // The selection is reset to the first account on every call, so the counts
                    // written below always describe the first account, not the one just added.
                    ViewModels.Manager.WeChat.WeChatAccountVM.Instance.SelectedChatListVM = ViewModels.Manager.WeChat.WeChatAccountVM.Instance.AccountItems.FirstOrDefault();
                    DataModel dataModel = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == Enum.DataManageType.WeChat);
                    // TypeDataCount is the chat count of the selected account, not a running total
                    // across accounts.
                    if (dataModel != null) dataModel.TypeDataCount = ViewModels.Manager.WeChat.WeChatAccountVM.Instance.SelectedChatListVM.Items.Count;
                    //UI分类
                    ViewModels.Manager.WeChat.WeChatAccountVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount = ViewModels.Manager.WeChat.WeChatAccountVM.Instance.SelectedChatListVM.Items.Count;
                    ViewModels.Manager.WeChat.WeChatAccountVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount = ViewModels.Manager.WeChat.WeChatAccountVM.Instance.SelectedChatListVM.Items.Count(x => x.IsDeleted);
                    ViewModels.Manager.WeChat.WeChatAccountVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount = ViewModels.Manager.WeChat.WeChatAccountVM.Instance.SelectedChatListVM.Items.Count(x => !x.IsDeleted);
                    // First() cannot fail here: the list either already held this label or has
                    // just had it added.
                    ViewModels.Manager.WeChat.WeChatAccountVM.Instance.NumberSelectedFilter = ViewModels.Manager.WeChat.WeChatAccountVM.Instance.NumberFiltersItems.First();
                    UpdateMainCheckStatus(Enum.DataManageType.WeChat);
                }
                catch (Exception ex) {
                    // The whole record is serialized into the log so that the input which failed
                    // can be inspected.
                    Logger.Info(DeviceProcessor.Utils.JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisWechat", ex);
                    throw ex;
                }
            }));
        }
        #endregion

        #region Message
        /// <summary>
        /// 短信解析结果
        /// </summary>
        public void Wrap_eventAnalysisSMS(object sender, UltDataLibs.DataAnalysis.StructSMSData data) {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() => {
                try {
                    // An empty conversation is skipped before any counter or list is touched.
                    if (data.messages.Count == 0) return;
                    foreach (UltDataLibs.DataAnalysis.StructSMSItem item in data.messages) {
                        // belong_number may hold several numbers joined by "$#@!"; splitting with
                        // RemoveEmptyEntries drops the empty pieces left by leading, trailing or
                        // doubled separators.
                        string[] belong_numberArr = item.belong_number.Split(new string[] { "$#@!" }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < belong_numberArr.Length; i++) {
                            string child = belong_numberArr[i];
                            // Each distinct number is added to the filter list once, no matter how
                            // many conversations mention it.
                            if (!ViewModels.Manager.Message.MessageVM.Instance.NumberFiltersItems.Any(x => x.FiterStr.Equals(child)) && !string.IsNullOrEmpty(child)) {
                                // countSMSPhoneNumber counts distinct numbers, not conversations,
                                // and supplies the figure shown on the "all phones" entry.
                                countSMSPhoneNumber++;
                                ViewModels.Manager.Message.MessageVM.Instance.NumberFiltersItems.Add(new ViewModels.Manager.Message.NumberFilterModel() { FiterType = "1", FiterStr = child });
                                // The "all phones" entry is typed "0" and the per-number entries
                                // "1"; its label is rebuilt each time a new number appears, so
                                // after three distinct numbers it reads the localized text
                                // followed by "(3)".
                                ViewModels.Manager.Message.NumberFilterModel model = ViewModels.Manager.Message.MessageVM.Instance.NumberFiltersItems.FirstOrDefault(x => x.FiterType == "0");
                                if (model != null) model.FiterStr = AppService.Component.Components.LanSer.GetString("ListView_filter_AllPhone") + string.Format("({0})", countSMSPhoneNumber);
                            }
                        }
                    }

                    // Each non-empty data object becomes exactly one ChatModel, whatever number of
                    // numbers it lists.
                    ViewModels.Manager.Message.ChatModel model_Chat = new ViewModels.Manager.Message.ChatModel(data);
                    ViewModels.Manager.Message.MessageVM.Instance.Items.Add(model_Chat);
                    ViewModels.Manager.Message.MessageVM.Instance.ChatsFileterList.Add(model_Chat);

                    // smsCount counts conversations, and it feeds both the category total and the
                    // "all" filter.
                    smsCount++;
                    DataModel dataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == TS.Foundation.Data.Backup.BackupOptionType.Messages);
                    if (dataModel != null) dataModel.TypeDataCount = smsCount;
                    //更新分类
                    ViewModels.Manager.Message.MessageVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount = smsCount;
                    // The deleted and not-deleted filters are recounted over the whole Items list
                    // on every call rather than kept as running counters.
                    ViewModels.Manager.Message.MessageVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount = ViewModels.Manager.Message.MessageVM.Instance.Items.Count(x => x.IsDeleted);
                    ViewModels.Manager.Message.MessageVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount = ViewModels.Manager.Message.MessageVM.Instance.Items.Count(x => !x.IsDeleted);

                    UpdateMainCheckStatus(Enum.DataManageType.Messages);
                }
                catch (Exception ex) {
                    Logger.Info(DeviceProcessor.Utils.JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisSMS", ex);
                    throw ex;
                }
            }));
        }
        #endregion

        #region Calendar
        /// <summary>
        /// 日程解析
        /// </summary>
        public void Wrap_eventAnalysisCalendar(object sender, UltDataLibs.DataAnalysis.StructCalendarData data) {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() => {
                try {
                    // Calendar records have no empty check, so every record raised by the library
                    // is counted and listed.
                    countCalendar++;
                    // The three attachment counters accumulate the per-event figures across all
                    // events; they are not used anywhere in these handlers.
                    countCalAttach += data.attachNum;
                    countCalAttachInvalid += data.attachInvalidNum;
                    countCalAttachNoPath += data.attachNoPathNum;
                    ViewModels.Manager.Calendar.CalendarModel model = new ViewModels.Manager.Calendar.CalendarModel(data);
                    ViewModels.Manager.Calendar.CalendarVM.Instance.Items.Add(model);
                    ViewModels.Manager.Calendar.CalendarVM.Instance.CalendarFilterList.Add(model);
                    //分类数统计
                    DataModel dataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == TS.Foundation.Data.Backup.BackupOptionType.Calendar);
                    // The category total comes from the running counter, while the deleted and
                    // not-deleted filters below are recounted from Items.
                    if (dataModel != null) dataModel.TypeDataCount = countCalendar;
                    ViewModels.Manager.Calendar.CalendarVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount = countCalendar;
                    ViewModels.Manager.Calendar.CalendarVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount = ViewModels.Manager.Calendar.CalendarVM.Instance.Items.Count(x => x.IsDeleted);
                    ViewModels.Manager.Calendar.CalendarVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount = ViewModels.Manager.Calendar.CalendarVM.Instance.Items.Count(x => !x.IsDeleted);
                    //数据全选
                    UpdateMainCheckStatus(Enum.DataManageType.Calendars);
                }
                catch (Exception ex) {
                    Logger.Info(DeviceProcessor.Utils.JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisCalendar", ex);
                    throw ex;
                }
            }));
        }
        #endregion

        #region Messenger
        /// <summary>
        /// Messenger
        /// </summary>
        public void Wrap_eventAnalysisMessenger(object sender, UltDataLibs.DataAnalysis.StructContactData data) {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() => {
                try {
                    // Messenger and contact records share the StructContactData type and the
                    // ContactModel class but are kept apart by their own counters and view models.
                    countMessenger++;
                    // The second constructor argument is true here and false in the contact
                    // handler; it is the only difference in how the two kinds of model are built.
                    ViewModels.Manager.Contacts.ContactModel model = new ViewModels.Manager.Contacts.ContactModel(data, true);
                    ViewModels.Manager.Contacts.MessengerVM.Instance.Items.Add(model);
                    ViewModels.Manager.Contacts.MessengerVM.Instance.ContactsFileterList.Add(model);
                    // The entry is looked up in ThreePartDataTypeItems by comparing the integer
                    // values of DataType and BackupOptionType.Facebook, not the enum values
                    // directly.
                    DataModel dataModelM = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => (int)x.DataType == (int)TS.Foundation.Data.Backup.BackupOptionType.Facebook);
                    if (dataModelM != null) dataModelM.TypeDataCount = countMessenger;
                    //更新分类
                    ViewModels.Manager.Contacts.MessengerVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount = countMessenger;
                    ViewModels.Manager.Contacts.MessengerVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount = ViewModels.Manager.Contacts.MessengerVM.Instance.Items.Count(x => x.IsDeleted);
                    ViewModels.Manager.Contacts.MessengerVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount = ViewModels.Manager.Contacts.MessengerVM.Instance.Items.Count(x => !x.IsDeleted);
                    // The check-state update runs after the counts are written, so it sees the
                    // list that already contains the new record.
                    UpdateMainCheckStatus(Enum.DataManageType.Messenger);
                }
                catch (Exception ex) {
                    Logger.Info(DeviceProcessor.Utils.JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisMessenger", ex);
                    throw ex;
                }
            }));
        }
        #endregion

        #region Contact
        /// <summary>
        /// Contact
        /// </summary>
        public void Wrap_eventAnalysisContact(object sender, UltDataLibs.DataAnalysis.StructContactData data) {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(() => {
                try {
                    // contactCount is raised before the model is built, so the category total
                    // already includes the record being added.
                    contactCount++;
                    ViewModels.Manager.Contacts.ContactModel model = new ViewModels.Manager.Contacts.ContactModel(data, false);
                    ViewModels.Manager.Contacts.ContactsVM.Instance.Items.Add(model);
                    ViewModels.Manager.Contacts.ContactsVM.Instance.ContactsFileterList.Add(model);
                    // Contacts are looked up in DataTypeItems with BackupOptionType.Contacts,
                    // unlike Messenger, which uses ThreePartDataTypeItems.
                    DataModel dataModel = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.DataType == TS.Foundation.Data.Backup.BackupOptionType.Contacts);
                    if (dataModel != null) dataModel.TypeDataCount = contactCount;
                    //更新分类
                    ViewModels.Manager.Contacts.ContactsVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "0").FilterCount = contactCount;
                    ViewModels.Manager.Contacts.ContactsVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "1").FilterCount = ViewModels.Manager.Contacts.ContactsVM.Instance.Items.Count(x => x.IsDeleted);
                    ViewModels.Manager.Contacts.ContactsVM.Instance.FiltersItems.FirstOrDefault(x => x.FilterType == "2").FilterCount = ViewModels.Manager.Contacts.ContactsVM.Instance.Items.Count(x => !x.IsDeleted);
                    // Every handler ends with the same UpdateMainCheckStatus step, each passing
                    // its own DataManageType.
                    UpdateMainCheckStatus(Enum.DataManageType.Contacts);
                }
                catch (Exception ex) {
                    Logger.Info(DeviceProcessor.Utils.JsonUtil.ToJson(data));
                    Logger.Error("Wrap_eventAnalysisContact", ex);
                    throw ex;
                }
            }));
        }
        #endregion
    }
}
