/*
 * Code-behind for the application's main window. It binds the shared MainViewModel as DataContext,
 * reacts to messenger messages, window and application events, and keeps the view models' register
 * and login flags in step with the license state reported by the register helpers. A Ctrl+A
 * handler dispatches on the currently selected data type, marks every filtered item of that type
 * as selected, then lets Common.SelectAllSelecteCtlType settle the module's select-all state.
 * Registration results arrive through CommonUrlAction callbacks, a DllWeblog event or
 * NewUpdatePayStatus. OnRegisterStateChanged stores the result in an Interlocked-guarded field and
 * starts a background lookup, driven by the per-site id table and the account's cached GoodsAuth
 * tier, that decides whether to show the PC upgrade offer.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using log4net;
using DllWrapper.Register;
using AppService.Core;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Threading;
using UltData.Themes.Controls;
using UltData.Views;
using UltData.Enum;
using DllWrapper.Weblog;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using CommonRegister.Helpers;
using CommonRegister.ViewModels;
using UltData.Manager;
using UltData.Helper;
using UltData.Model;
using UltData.ViewModels;
using UltData.ViewModels.Activity;
using System.Windows.Media.Imaging;
using System.Text;
using UltData.Views.Activity;
using System.Reflection;
using UltData.Dialogs;
using System.Windows.Threading;
using AppService.Component;
using UltData.ViewModels.RecoverFromDevice;
using UltData.ViewModels.Manager.Calculator;
using UltData.ViewModels.Manager.Call;
using UltData.ViewModels.Manager.Contacts;
using UltData.ViewModels.Manager.CallRecording;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Note;
using UltData.ViewModels.Manager.Reminders;
using UltData.ViewModels.Manager.Safari;
using UltData.ViewModels.Manager.Voice;
using UltData.ViewModels.Manager.Attachments;
using UltData.ViewModels.Manager.Calendar;
using UltData.ViewModels.Manager.WeChat;
using UltData.ViewModels.Manager.Photos;
using UltData.ViewModels.Manager.PhotoVideo;
using TS.Common;
using System.Windows.Media.Imaging;
using TSCommon;
using UltData.Views.Manager;
using UltData.Views.Manager.Calculator;
using UltData.Views.Manager.Call;
using UltData.Views.Manager.CallRecording;
using UltData.Views.Manager.Message;
using UltData.Views.Manager.Note;
using UltData.Views.Manager.Reminders;
using UltData.Views.Manager.Safari;
using UltData.Views.Manager.Voice;
using UltData.Views.Manager.Attachments;

namespace UltData
{
    public partial class MainWindow : Dialogs.BaseWindow
    {
        /// <summary>
        /// Named log4net logger that receives every diagnostic line this window writes, including
        /// the register results, the pc-upgrade decisions and the icon fallback.
        /// </summary>
        private ILog logger = LogManager.GetLogger("MainWindow");

        /// <summary>
        /// Language service resolved in the constructor. Its current Culture is passed to the
        /// updater check in ModernWindow_Loaded, and its change event drives
        /// OnLanguageChangedEvent.
        /// </summary>
        AppService.Component.ILanguageService lanService;
        /// <summary>
        /// Backing store for UserEamilAuth. It is kept as a long so Interlocked can read and write
        /// it atomically from both the UI thread and the background task started by
        /// OnCheckPCUpgrade. It starts at the default 0 until a tier is stored.
        /// </summary>
        private long _userEamilAuth;
        /// <summary>
        /// Backing store for RegisterResult. It holds -1 until OnRegisterStateChanged stores a real
        /// result, so reads before then return the enum cast from -1 rather than any named result.
        /// </summary>
        private long _registerResult = -1L;


        /// <summary>
        /// Raised by OnRegisterStateChanged with a null sender. The bool argument is true only when
        /// the result is RegisterResult.Success. Being static, it is shared by every MainWindow
        /// instance.
        /// </summary>
        public static event EventHandler<bool> RegisterStateChangedEvent;
        /// <summary>
        /// True until the first CheckRegisterValidEvent callback has run. Only that first callback
        /// clears the login and register flags on a non-success result. Being static, it is shared
        /// across instances.
        /// </summary>
        private static bool isFirstRegister = true;
        /// <summary>
        /// Read from the task started by OnCheckPCUpgrade and written on the register callback
        /// path. Both accessors go through Interlocked on the long field, so a read never sees a
        /// torn value.
        /// </summary>
        public DllWrapper.Register.RegisterResult RegisterResult
        {
            get
            {
                // Interlocked.Read gives an atomic 64-bit read even in a 32-bit process, where a
                // plain long read could be split into two halves.
                return (DllWrapper.Register.RegisterResult)Interlocked.Read(ref _registerResult);
            }
            private set
            {
                // The private setter means only this class updates the stored result;
                // OnRegisterStateChanged is the one writer here.
                Interlocked.Exchange(ref _registerResult, (long)value);
            }
        }

        /// <summary>
        /// Cached GoodsAuth tier of the registered account. OnRegisterStateChanged resets it to
        /// None, which makes the next OnCheckPCUpgrade fetch it again; any other value is reused
        /// as-is.
        /// </summary>
        public TS.Common.Helper.GoodsAuth UserEamilAuth
        {
            // The enum is stored as a long, so this cast back to GoodsAuth yields whatever value
            // was last exchanged in.
            get { return (TS.Common.Helper.GoodsAuth)Interlocked.Read(ref _userEamilAuth); }
            private set
            {
                Interlocked.Exchange(ref _userEamilAuth, (long)value);
            }
        }

        /// <summary>
        /// Per-site table for the PC upgrade offer, keyed case-insensitively by site name. Each
        /// list holds two dictionaries that map a GoodsAuth tier to an (Id, Act_id) pair, and
        /// OnCheckPCUpgrade builds one GoodsInfoParam per list entry and insists on exactly two
        /// results. For that reason, both lists entries must carry the same tier keys. Example:
        /// site "TSNet" matches "tsnet", and tier Year yields Id 107560 with Act_id 4225 plus Id
        /// 107563 with Act_id 4228.
        /// </summary>
        private readonly Dictionary<string, List<Dictionary<TS.Common.Helper.GoodsAuth, Tuple<int, int>>>> _pcUpgradeDic = new Dictionary<string, List<Dictionary<TS.Common.Helper.GoodsAuth, Tuple<int, int>>>>(StringComparer.OrdinalIgnoreCase)
        {
            {
                "ts", new List<Dictionary<TS.Common.Helper.GoodsAuth, Tuple<int, int>>>
                {
                    new Dictionary<TS.Common.Helper.GoodsAuth, Tuple<int, int>>
                    {
                        { TS.Common.Helper.GoodsAuth.Lifetime, Tuple.Create(107371, 3995) },
                        { TS.Common.Helper.GoodsAuth.Year, Tuple.Create(107372, 4000) },
                        { TS.Common.Helper.GoodsAuth.Month, Tuple.Create(107373, 4001) }
                    },
                    new Dictionary<TS.Common.Helper.GoodsAuth, Tuple<int, int>>
                    {
                        { TS.Common.Helper.GoodsAuth.Lifetime, Tuple.Create(107374, 4002) },
                        { TS.Common.Helper.GoodsAuth.Year, Tuple.Create(107375, 4003) },
                        { TS.Common.Helper.GoodsAuth.Month, Tuple.Create(107376, 4004) }
                    }
                }
            },
            {
                "tsnet", new List<Dictionary<TS.Common.Helper.GoodsAuth, Tuple<int, int>>>
                {
                    new Dictionary<TS.Common.Helper.GoodsAuth, Tuple<int, int>>
                    {
                        { TS.Common.Helper.GoodsAuth.Lifetime, Tuple.Create(107559, 4224) },
                        { TS.Common.Helper.GoodsAuth.Year, Tuple.Create(107560, 4225) },
                        { TS.Common.Helper.GoodsAuth.Month, Tuple.Create(107561, 4226) }
                    },
                    new Dictionary<TS.Common.Helper.GoodsAuth, Tuple<int, int>>
                    {
                        { TS.Common.Helper.GoodsAuth.Lifetime, Tuple.Create(107562, 4227) },
                        { TS.Common.Helper.GoodsAuth.Year, Tuple.Create(107563, 4228) },
                        { TS.Common.Helper.GoodsAuth.Month, Tuple.Create(107564, 4229) }
                    }
                }
            },
            {
                "bing", new List<Dictionary<TS.Common.Helper.GoodsAuth, Tuple<int, int>>>
                {
                    new Dictionary<TS.Common.Helper.GoodsAuth, Tuple<int, int>>
                    {
                        { TS.Common.Helper.GoodsAuth.Lifetime, Tuple.Create(107565, 4231) },
                        { TS.Common.Helper.GoodsAuth.Year, Tuple.Create(107566, 4232) },
                        { TS.Common.Helper.GoodsAuth.Month, Tuple.Create(107567, 4233) }
                    },
                    new Dictionary<TS.Common.Helper.GoodsAuth, Tuple<int, int>>
                    {
                        { TS.Common.Helper.GoodsAuth.Lifetime, Tuple.Create(107568, 4234) },
                        { TS.Common.Helper.GoodsAuth.Year, Tuple.Create(107569, 4235) },
                        { TS.Common.Helper.GoodsAuth.Month, Tuple.Create(107570, 4236) }
                    }
                }
            }
        };

        TSCommon.AgentSupportImpl imp = new TSCommon.AgentSupportImpl();
        /// <summary>
        /// Wires language, messenger, window, key and application events, sets the site flag and
        /// the DataContext, and hooks the classic register callbacks only when account center V3 is
        /// off.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // The language service comes from the IoC container. The handler is removed before it
            // is added, so constructing the window again does not stack a second handler; removing
            // an absent handler does nothing.
            lanService = AppService.Core.IoC.Get<AppService.Component.ILanguageService>();
            lanService.LanguageChangedEvent -= OnLanguageChangedEvent;
            lanService.LanguageChangedEvent += OnLanguageChangedEvent;
            // MainView is copied from CommonVar before DataContext is assigned, so bindings
            // evaluated on assignment already see it.
            MainViewModel.Instance.MainView = CommonVar.MainView;
            DataContext = MainViewModel.Instance;
            // The site name is lowercased, so the comparison ignores case. "tscn" and "nxzsw" set
            // NonTSCNSite to false; every other site sets it to true. A null Site would throw at
            // ToLower before any handler below is attached.
            string curSiteName = AppService.Component.Components.AppConfig.Site.ToLower();
            if (curSiteName=="tscn"||curSiteName== "nxzsw")
            {
                MainViewModel.Instance.NonTSCNSite.Value = false;
            }
            else
            {
                MainViewModel.Instance.NonTSCNSite.Value = true;
            }
            DiscountHelper.LanTextNetUpdata();

            //订阅登出信息
            Messenger.Default.Register<bool>(this, "UnregisterMessage", (b) =>
            {
                // Handler for "UnregisterMessage": the bool payload is ignored and the four flags
                // switch to the unregistered, logged-out state. Unlike
                // _registerHelper_UnRegisterSuccessAction, it does not call SetAllDataRegitered,
                // so the data view models keep their IsRegistered values.
                MainViewModel.Instance.IsRegister.Value = false;
                MainViewModel.Instance.NonRegister.Value = true;
                MainViewModel.Instance.IsLoginIn.Value = false;
                MainViewModel.Instance.IsLoginOut.Value = true;
            });
            Messenger.Default.Register<bool>(this, "RegisterLimitMessage", (b) =>
            {
                // Handler for "RegisterLimitMessage": it builds a RegisterLimitDialog owned by the
                // application main window and centered on it. In FromDevice mode a TrialBox GA
                // report is queued before the dialog appears.
                Window registerBuy = new RegisterLimitDialog();
                registerBuy.Owner = Application.Current.MainWindow;
                registerBuy.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.TrialBox, "Null");
                }
                // ShowDialog is modal, so this messenger callback does not return until the dialog
                // closes.
                registerBuy.ShowDialog();

            });
            //订阅购买按钮
            Messenger.Default.Register<bool>(this, "BtnBuyClickMessage", (b) =>
            {
            });

            //Check Register
            if (!ComRegisterHelper.IsUseAccountCenterV3())
            {
                // The CommonUrlAction callbacks, including RegisterStateChangedAction, are
                // attached only when account center V3 is not in use. With V3 none of them are
                // hooked from here.
                LoadRegisterCommand();
            }

            // The handler is attached to Application.Current.MainWindow, not necessarily to this
            // instance. MainWindow_StateChanged also resizes that window, so the two stay
            // consistent even if they differ.
            Application.Current.MainWindow.StateChanged -= MainWindow_StateChanged;
            Application.Current.MainWindow.StateChanged += MainWindow_StateChanged;

            // PreviewKeyDown is a tunnelling event, so Ctrl+A reaches this handler before focused
            // child controls can handle it themselves.
            this.PreviewKeyDown -= MainWindow_PreviewKeyDown;
            this.PreviewKeyDown += MainWindow_PreviewKeyDown;

            // Both handlers are detached before being attached, so each application activation
            // resumes and each deactivation pauses the account center poll exactly once.
            Application.Current.Activated -= this.OnAppActivated;
            Application.Current.Deactivated -= this.OnAppDeactivated;
            Application.Current.Activated += this.OnAppActivated;
            Application.Current.Deactivated += this.OnAppDeactivated;
        }
        #region 快捷键，只对挨着的Tab做了CtrlA的处理，由于界面显示的问题
        /// <summary>
        /// Ctrl+A handler. It switches on the selected data type, selects every item in that type's
        /// filtered list, and marks the matching sidebar entry AllSelect. Built-in types look the
        /// entry up in DataTypeItems; app-data and chat-app types use ThreePartDataTypeItems.
        /// Attachment types additionally go through Checked and AttachmentClear. Any key press that
        /// gets past the scan check, Ctrl+A or not, reaches Common.SelectAllSelecteCtlType at the
        /// end.
        /// </summary>
        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // While a scan is running the handler returns at once. This skips both the selection
            // and the final SelectAllSelecteCtlType call.
            if (object.Equals(ScanResultType.Scanning, DataManageVM.Instance.ScanResult))
            {
                return;
            }
            // Modifiers is compared with ==, so only Ctrl alone qualifies. Ctrl+Shift+A has
            // Control|Shift and falls through to the final call without selecting anything.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.A)
            {
                // With no selected model the null-conditional yields null, no case matches, and
                // the default branch runs.
                switch (DataManageVM.Instance.SelectedModel?.SwitchType)
                {
                    // Photos: every group is set AllSelect and every photo in ListPhotoFileter is
                    // selected. Only the filtered list is touched, so photos hidden by the current
                    // filter keep their previous state.
                    case DataManageType.Photos:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Photos);
                            foreach (var group in PhotoManagerVM.Instance.Groups)
                            {
                                group.SelectedType = DataSelectedType.AllSelect;
                            }
                            foreach (var photo in PhotoManagerVM.Instance.ListPhotoFileter)
                            {
                                photo.IsSelected = true;
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    case DataManageType.PhotoVideo:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.PhotoVideo);
                            // The switch already matched PhotoVideo on this same property. This
                            // return is taken only if SelectedModel reads differently the second
                            // time, and when it is taken SelectAllSelecteCtlType is skipped.
                            if (DataManageVM.Instance.SelectedModel?.SwitchType != DataManageType.PhotoVideo) return; ;
                            foreach (var group in PhotoVideoManageVM.Instance.Groups)
                            {
                                group.SelectedType = DataSelectedType.AllSelect;
                            }
                            foreach (var photo in PhotoVideoManageVM.Instance.ListPhotoVideoFileter)
                            {
                                photo.IsSelected = true;
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Contacts: only the filtered contact list is selected. ContactsVM has no
                    // SelectedType set here, unlike Calls or Voicemails.
                    case DataManageType.Contacts:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Contacts);
                            foreach (var contactModel in ContactsVM.Instance.ContactsFileterList)
                            {
                                contactModel.IsSelected = true;
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Messages: each chat is set AllSelect, but messages of type Notify are left
                    // unselected. A chat of 5 messages with 1 Notify ends with 4 selected
                    // messages.
                    case DataManageType.Messages:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Messages);
                            foreach (var item in MessageVM.Instance.ChatsFileterList)
                            {
                                item.SelectedType = DataSelectedType.AllSelect;
                                foreach (var itemMsg in item.Messages.Where(x => x.MsgType != MessageContentType.Notify))
                                {
                                    itemMsg.IsSelected = true;
                                }
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Attachment pattern used by every *Attachment case. First the sidebar entry
                    // is set. If the overview AttachmentsView is showing, every group is checked
                    // and Checked selects all their items. AttachmentClear then covers the case
                    // where one single-kind attachment view is showing instead.
                    case DataManageType.MessagesAttachment:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.MessagesAttachment);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.MessageAttachItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                // The return value of Checked is not used by any caller; only its
                                // side effect of selecting items matters here.
                                Checked(AttachmentsVM.Instance.MessageAttachItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Call history differs from Contacts: CallVM.SelectedType is also set to
                    // AllSelect, and the sidebar lookup happens after the list is updated.
                    case DataManageType.CallHistory:
                        {
                            foreach (var item in CallVM.Instance.CallFilterList)
                            {
                                item.IsSelected = true;
                            }
                            CallVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CallHistory);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Voicemails: the filtered list, VoiceMailVM.SelectedType and the sidebar
                    // entry are all set to the selected state.
                    case DataManageType.Voicemails:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Voicemails);
                            foreach (var item in VoiceMailVM.Instance.VoiceMailFilterList)
                            {
                                item.IsSelected = true;
                            }
                            VoiceMailVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Voice memos follow the same three-step pattern as voicemails, using
                    // VoiceMemoFilterList and VoiceMemoVM.
                    case DataManageType.VoiceMemos:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.VoiceMemos);
                            foreach (var item in VoiceMemoVM.Instance.VoiceMemoFilterList)
                            {
                                item.IsSelected = true;
                            }
                            VoiceMemoVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Notes: only the filtered notes and the sidebar entry change; NoteVM has no
                    // SelectedType assigned.
                    case DataManageType.Notes:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Notes);
                            foreach (var item in NoteVM.Instance.NoteFilterList)
                            {
                                item.IsSelected = true;
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Note attachments use the attachment pattern on NotesAttachItems, followed by
                    // AttachmentClear.
                    case DataManageType.NotesAttachment:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.NotesAttachment);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.NotesAttachItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                Checked(AttachmentsVM.Instance.NotesAttachItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Calculator: List.ForEach over FilterList is used instead of foreach; the
                    // effect is the same, every filtered entry selected.
                    case DataManageType.Calculator:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Calculator);
                            CalculatorVM.Instance.FilterList.ForEach(x =>
                            {
                                x.IsSelected = true;
                            });
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Math notes selects CalculatorMathNotesVM.NoteFilterList and the matching
                    // sidebar entry.
                    case DataManageType.CalculatorMathNotes:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CalculatorMathNotes);
                            foreach (var item in CalculatorMathNotesVM.Instance.NoteFilterList)
                            {
                                item.IsSelected = true;
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Calculator attachments run the attachment pattern on
                    // CalculatorAttachementItems.
                    case DataManageType.CalculatorAttachement:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CalculatorAttachement);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.CalculatorAttachementItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                Checked(AttachmentsVM.Instance.CalculatorAttachementItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Call recordings select CallRecordingVM.NoteFilterList plus the sidebar
                    // entry.
                    case DataManageType.CallRecording:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CallRecording);
                            foreach (var item in CallRecordingVM.Instance.NoteFilterList)
                            {
                                item.IsSelected = true;
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Call recording attachments run the attachment pattern on
                    // CallRecordingAttachementItems.
                    case DataManageType.CallRecordingAttachment:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CallRecordingAttachment);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.CallRecordingAttachementItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                Checked(AttachmentsVM.Instance.CallRecordingAttachementItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Reminders also set RemindersVM.SelectedType, like calls and voicemails.
                    case DataManageType.Reminders:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Reminders);
                            foreach (var item in RemindersVM.Instance.ReminderFilterList)
                            {
                                item.IsSelected = true;
                            }
                            RemindersVM.Instance.SelectedType = DataSelectedType.AllSelect;

                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Reminder attachments run the attachment pattern on ReminderAttachItems.
                    case DataManageType.RemindersAttachment:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.RemindersAttachment);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.ReminderAttachItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                Checked(AttachmentsVM.Instance.ReminderAttachItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Calendars: the list and CalendarVM.SelectedType are set before the sidebar
                    // entry is looked up.
                    case DataManageType.Calendars:
                        {
                            foreach (var item in CalendarVM.Instance.CalendarFilterList)
                            {
                                item.IsSelected = true;
                            }
                            CalendarVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Calendars);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Calendar attachments expect DataTypeItems to contain a CalendarsAttachment
                    // entry, because the result of FirstOrDefault is dereferenced directly here.
                    case DataManageType.CalendarsAttachment:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.CalendarsAttachment);
                            model.SelectedType = DataSelectedType.AllSelect;
                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.CalendarAttachItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                Checked(AttachmentsVM.Instance.CalendarAttachItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Browser history selects SafariHistoryFilterList and sets
                    // SafariHistoryVM.SelectedType.
                    case DataManageType.SafariHistory:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.SafariHistory);
                            foreach (var item in SafariHistoryVM.Instance.SafariHistoryFilterList)
                            {
                                item.IsSelected = true;
                            }
                            SafariHistoryVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Bookmarks mirror the history case using SafariBookmarkVM.
                    case DataManageType.Bookmarks:
                        {
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Bookmarks);
                            foreach (var item in SafariBookmarkVM.Instance.SafariBookmarkFilterList)
                            {
                                item.IsSelected = true;
                            }
                            SafariBookmarkVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // FaceTime entries and FaceTimeVM.SelectedType are set, then the sidebar entry
                    // from DataTypeItems.
                    case DataManageType.FaceTime:
                        {
                            foreach (var item in FaceTimeVM.Instance.FaceTimeFilterList)
                            {
                                item.IsSelected = true;
                            }
                            FaceTimeVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            var model = DataManageVM.Instance.DataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.FaceTime);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    case DataManageType.AppPhotos:
                        {
                            //图片附件的处理
                            var mediaFile = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppPhoto);
                            // App-data photos use ThreePartDataTypeItems for the sidebar.
                            // mediaFile is the AppDataItems entry whose AppmediaType is AppPhoto.
                            // It is needed only in the overview branch, which expects such an
                            // entry to exist.
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.AppPhotos);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            // In the AppDataTypeView overview, every app group is checked and
                            // every photo item under it is selected. Items of other model types in
                            // the same lists are skipped by the type test.
                            if (DataManageVM.Instance.SelectedDataTypeView is AppDataTypeView)
                            {
                                mediaFile.FilterList.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });

                                foreach (var appType in mediaFile.FilterList)
                                {
                                    foreach (var item in appType.ItemsFilter)
                                    {
                                        if (item is AttachPhotoModel attachment)
                                        {
                                            attachment.IsSelected = true;
                                        }
                                    }
                                }
                            }
                            else if (DataManageVM.Instance.SelectedDataTypeView is PhotoAttView view)
                            {
                                var AppDataVM = view.DataContext as AppDataVM;
                                foreach (var item in AppDataVM.ItemsFilter)
                                {
                                    if (item is AttachPhotoModel attachment)
                                    {
                                        attachment.IsSelected=true;
                                    }
                                }
                                AppDataVM.IsChecked = true; ;
                                // SetAppDataTypesSelect runs after IsChecked is set, so the
                                // aggregate state it computes already includes this view's change.
                                Common.SetAppDataTypesSelect();
                            }
                        }
                        break;
                    // App-data videos repeat the photo case with FileMediaType.AppVideo,
                    // AttachVideoModel and VideoAttView.
                    case DataManageType.AppVideos:
                        {
                            //视频附件的处理
                            var mediaFile = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppVideo);
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.AppVideos);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AppDataTypeView)
                            {
                                mediaFile.FilterList.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });

                                foreach (var appType in mediaFile.FilterList)
                                {
                                    foreach (var item in appType.ItemsFilter)
                                    {
                                        if (item is AttachVideoModel attachment)
                                        {
                                            attachment.IsSelected = true;
                                        }
                                    }
                                }
                            }
                            else if (DataManageVM.Instance.SelectedDataTypeView is VideoAttView view)
                            {
                                var AppDataVM = view.DataContext as AppDataVM;
                                foreach (var item in AppDataVM.ItemsFilter)
                                {
                                    if (item is AttachVideoModel attachment)
                                    {
                                        attachment.IsSelected = true;
                                    }
                                }
                                AppDataVM.IsChecked = true;
                                Common.SetAppDataTypesSelect();
                            }
                        }
                        break;
                    // App-data audio repeats the photo case with FileMediaType.AppAudio,
                    // AttachAudioModel and AudioAttView.
                    case DataManageType.AppAudios:
                        {
                            //音频附件的处理
                            var mediaFile = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppAudio);
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.AppAudios);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AppDataTypeView)
                            {
                                mediaFile.FilterList.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });

                                foreach (var appType in mediaFile.FilterList)
                                {
                                    foreach (var item in appType.ItemsFilter)
                                    {
                                        if (item is AttachAudioModel attachment)
                                        {
                                            attachment.IsSelected = true;
                                        }
                                    }
                                }
                            }
                            else if (DataManageVM.Instance.SelectedDataTypeView is AudioAttView view)
                            {
                                var AppDataVM = view.DataContext as AppDataVM;
                                foreach (var item in AppDataVM.ItemsFilter)
                                {
                                    if (item is AttachAudioModel attachment)
                                    {
                                        attachment.IsSelected = true;
                                    }
                                }
                                AppDataVM.IsChecked = true;
                                Common.SetAppDataTypesSelect();
                            }
                        }
                        break;
                    // App-data documents repeat the photo case with FileMediaType.AppDocument,
                    // AttachDocumentModel and DocAttView.
                    case DataManageType.AppDocuments:
                        {
                            //文档附件的处理
                            var mediaFile = AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.AppDocument);
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.AppDocuments);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AppDataTypeView)
                            {
                                mediaFile.FilterList.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });

                                foreach (var appType in mediaFile.FilterList)
                                {
                                    foreach (var item in appType.ItemsFilter)
                                    {
                                        if (item is AttachDocumentModel attachment)
                                        {
                                            attachment.IsSelected = true;
                                        }
                                    }
                                }
                            }
                            else if (DataManageVM.Instance.SelectedDataTypeView is DocAttView view)
                            {
                                var AppDataVM = view.DataContext as AppDataVM;
                                foreach (var item in AppDataVM.ItemsFilter)
                                {
                                    if (item is AttachDocumentModel attachment)
                                    {
                                        attachment.IsSelected = true;
                                    }
                                }
                                AppDataVM.IsChecked = true;
                                Common.SetAppDataTypesSelect();
                            }
                        }
                        break;
                    // This chat app selects only the chats of SelectedChatListVM, the account
                    // currently shown, and skips Notify messages. Line and WeChat instead walk
                    // every account in AccountFileterList.
                    case DataManageType.WhatsApp:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.WhatsApp);
                            foreach (var userAccount in WhatsAppAccountVM.Instance.SelectedChatListVM.FilterItems)
                            {
                                userAccount.SelectedType = DataSelectedType.AllSelect;
                                foreach (var userChat in userAccount.Messages.Where(x => x.MessageType != MsgType.Notify))
                                {
                                    userChat.IsSelected = true;
                                }
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                            // Every stored checked flag for this IM type is overwritten with true
                            // while the list length stays the same. The dictionary must already
                            // hold an IMType.WhatsApp key, or the indexer throws.
                            for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.WhatsApp].Count; i++)
                            {
                                Common.IMMessageCheckedStateDic[IMType.WhatsApp][i] = true;
                            }
                        }
                        break;
                    // The attachment pattern runs on WhatsAppAttachItems, with the sidebar entry
                    // taken from ThreePartDataTypeItems.
                    case DataManageType.WhatsAppAttachment:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.WhatsAppAttachment);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.WhatsAppAttachItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                Checked(AttachmentsVM.Instance.WhatsAppAttachItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Same as the WhatsApp case for KakaoTalkVM. Its per-IM checked flags live
                    // under IMType.KakaoTalk.
                    case DataManageType.KakaoTalk:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.KakaoTalk);
                            foreach (var userAccount in KakaoTalkVM.Instance.SelectedChatListVM.FilterItems)
                            {
                                userAccount.SelectedType = DataSelectedType.AllSelect;
                                foreach (var userChat in userAccount.Messages.Where(x => x.MessageType != MsgType.Notify))
                                {
                                    userChat.IsSelected = true;
                                }
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                            for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.KakaoTalk].Count; i++)
                            {
                                Common.IMMessageCheckedStateDic[IMType.KakaoTalk][i] = true;
                            }
                        }
                        break;
                    // The attachment pattern runs on KakaoTalkAttachItems.
                    case DataManageType.KakaoTalkAttachment:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.KakaoTalkAttachment);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.KakaoTalkAttachItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                Checked(AttachmentsVM.Instance.KakaoTalkAttachItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Same as the WhatsApp case for InstagramAccountVM, limited to the shown
                    // account's chats.
                    case DataManageType.Instagram:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Instagram);
                            foreach (var userAccount in InstagramAccountVM.Instance.SelectedChatListVM.FilterItems)
                            {
                                userAccount.SelectedType = DataSelectedType.AllSelect;
                                foreach (var userChat in userAccount.Messages.Where(x => x.MessageType != MsgType.Notify))
                                {
                                    userChat.IsSelected = true;
                                }
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                            for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.Instagram].Count; i++)
                            {
                                Common.IMMessageCheckedStateDic[IMType.Instagram][i] = true;
                            }
                        }
                        break;
                    // The attachment pattern runs on InstagramAttachItems.
                    case DataManageType.InstagramAttachment:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.InstagramAttachment);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.InstagramAttachItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                Checked(AttachmentsVM.Instance.InstagramAttachItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Viber calls work like call history: the list and ViberCallVM.SelectedType
                    // are set, then the sidebar entry from ThreePartDataTypeItems.
                    case DataManageType.ViberCall:
                        {
                            foreach (var item in ViberCallVM.Instance.ViberCallFilterList)
                            {
                                item.IsSelected = true;
                            }
                            ViberCallVM.Instance.SelectedType = DataSelectedType.AllSelect;
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.ViberCall);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // Viber chats follow the WhatsApp case, limited to SelectedChatListVM and
                    // IMType.Viber flags.
                    case DataManageType.Viber:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Viber);
                            foreach (var userAccount in ViberAccountVM.Instance.SelectedChatListVM.FilterItems)
                            {
                                userAccount.SelectedType = DataSelectedType.AllSelect;
                                foreach (var userChat in userAccount.Messages.Where(x => x.MessageType != MsgType.Notify))
                                {
                                    userChat.IsSelected = true;
                                }
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                            for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.Viber].Count; i++)
                            {
                                Common.IMMessageCheckedStateDic[IMType.Viber][i] = true;
                            }
                        }
                        break;
                    // The attachment pattern runs on ViberAttachItems.
                    case DataManageType.ViberAttachment:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.ViberAttachment);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.ViberAttachItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                Checked(AttachmentsVM.Instance.ViberAttachItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Line walks every account in AccountFileterList, not just the shown one. The
                    // guard below returns, skipping SelectAllSelecteCtlType, only if SelectedModel
                    // reads as a different type on the second access.
                    case DataManageType.Line:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Line);
                            if (DataManageVM.Instance.SelectedModel?.SwitchType != DataManageType.Line) return; ;
                            foreach (var userAccounts in LineAccountVM.Instance.AccountFileterList)
                            {
                                foreach (var userAccount in userAccounts.FilterItems)
                                {
                                    userAccount.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var userChat in userAccount.Messages.Where(x => x.MessageType != MsgType.Notify))
                                    {
                                        userChat.IsSelected = true;
                                    }
                                }
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                            for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.Line].Count; i++)
                            {
                                Common.IMMessageCheckedStateDic[IMType.Line][i] = true;
                            }
                        }
                        break;
                    // The attachment pattern runs on LineAttachItems.
                    case DataManageType.LineAttachment:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.LineAttachment);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.LineAttachItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                Checked(AttachmentsVM.Instance.LineAttachItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Messenger selects only its filtered contact list; there are no per-message
                    // flags and no IMMessageCheckedStateDic update.
                    case DataManageType.Messenger:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.Messenger);
                            foreach (var item in MessengerVM.Instance.ContactsFileterList)
                            {
                                item.IsSelected = true;
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                        }
                        break;
                    // WeChat walks every account and chat in AccountFileterList, skips Notify
                    // messages, and then sets every IMType.WeChat checked flag.
                    case DataManageType.WeChat:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.WeChat);
                            foreach (var userAccounts in WeChatAccountVM.Instance.AccountFileterList)
                            {
                                foreach (var userAccount in userAccounts.FilterItems)
                                {
                                    userAccount.SelectedType = DataSelectedType.AllSelect;
                                    foreach (var userChat in userAccount.Messages.Where(x => x.MessageType != MsgType.Notify))
                                    {
                                        userChat.IsSelected = true;
                                    }
                                }
                            }
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }
                            for (int i = 0; i < Common.IMMessageCheckedStateDic[IMType.WeChat].Count; i++)
                            {
                                Common.IMMessageCheckedStateDic[IMType.WeChat][i] = true;
                            }
                        }
                        break;
                    // The attachment pattern runs on WeChatAttachItems.
                    case DataManageType.WeChatAttachment:
                        {
                            var model = DataManageVM.Instance.ThreePartDataTypeItems.FirstOrDefault(x => x.SwitchType == DataManageType.WeChatAttachment);
                            if (model != null)
                            {
                                model.SelectedType = DataSelectedType.AllSelect;
                            }

                            if (DataManageVM.Instance.SelectedDataTypeView is AttachmentsView)
                            {
                                AttachmentsVM.Instance.WeChatAttachItems.ForEach(x =>
                                {
                                    x.IsChecked = true;
                                });
                                Checked(AttachmentsVM.Instance.WeChatAttachItems, true);
                            }
                            AttachmentClear();
                        }
                        break;
                    // Unhandled types select nothing, but the final SelectAllSelecteCtlType still
                    // runs for them.
                    default:
                        break;
                }
            }
            //所有快捷键最后都要执行这个操作，用来设置当前模块是全选还是取消全选状态
            Common.SelectAllSelecteCtlType();
        }

        
        /// <summary>
        /// Selects the items of whichever single-kind attachment view is currently shown: photo,
        /// video, audio, document or other. In each branch it selects the view's items of the
        /// matching model type, checks the view model, and recomputes the aggregate with
        /// SetAttachmentsSelect. When none of those view types is showing, it does nothing.
        /// </summary>
        private void AttachmentClear()
        {
            //这个下面的界面都有一个Check，当点击全选的时候需要统一设置里面的所有菜到一种状态
            if (DataManageVM.Instance.SelectedDataTypeView is PhotoAttView CalendarPhoto)
            {
                // Only the photo branch also checks every CalendarAttachItems group, whatever
                // attachment family the calling case belongs to.
                AttachmentsVM.Instance.CalendarAttachItems.ForEach(x =>
                {
                    x.IsChecked = true;
                });
                // The view's DataContext is expected to be an AttachmentsModelVM, because the
                // as-cast result is used without a null check.
                var calendar = CalendarPhoto.DataContext as AttachmentsModelVM;
                foreach (var item in calendar.ItemsFilter)
                {
                    if (item is AttachPhotoModel attachment)
                    {
                        attachment.IsSelected=true;
                    }
                }
                calendar.IsChecked = true; ;
                // SetAttachmentsSelect runs after IsChecked is set, so the aggregate reflects this
                // view's new state.
                Common.SetAttachmentsSelect();
            }
            else if (DataManageVM.Instance.SelectedDataTypeView is VideoAttView CalendarVideo)
            {
                // Video branch: only AttachVideoModel items in the view's filtered list are
                // selected.
                var calendar = CalendarVideo.DataContext as AttachmentsModelVM;
                foreach (var item in calendar.ItemsFilter)
                {
                    if (item is AttachVideoModel attachment)
                    {
                        attachment.IsSelected = true;
                    }
                }
                calendar.IsChecked = true; ;
                Common.SetAttachmentsSelect();
            }
            else if (DataManageVM.Instance.SelectedDataTypeView is AudioAttView CalendarAudio)
            {
                // Audio branch: only AttachAudioModel items are selected.
                var calendar = CalendarAudio.DataContext as AttachmentsModelVM;
                foreach (var item in calendar.ItemsFilter)
                {
                    if (item is AttachAudioModel attachment)
                    {
                        attachment.IsSelected = true;
                    }
                }
                calendar.IsChecked = true; ;
                Common.SetAttachmentsSelect();
            }
            else if (DataManageVM.Instance.SelectedDataTypeView is DocAttView CalendarDoc)
            {
                // Document branch: only AttachDocumentModel items are selected.
                var calendar = CalendarDoc.DataContext as AttachmentsModelVM;
                foreach (var item in calendar.ItemsFilter)
                {
                    if (item is AttachDocumentModel attachment)
                    {
                        attachment.IsSelected = true;
                    }
                }
                calendar.IsChecked = true; ;
                Common.SetAttachmentsSelect();
            }
            else if (DataManageVM.Instance.SelectedDataTypeView is OtherAttView CalendarOther)
            {
                // Other-file branch: only AttachOtherDocModel items are selected.
                var calendar = CalendarOther.DataContext as AttachmentsModelVM;
                foreach (var item in calendar.ItemsFilter)
                {
                    if (item is AttachOtherDocModel attachment)
                    {
                        attachment.IsSelected = true;
                    }
                }
                calendar.IsChecked = true; ;
                Common.SetAttachmentsSelect();
            }
        }

        /// <summary>
        /// Walks each group's ItemsFilter and sets IsSelected on items of the five attachment model
        /// types; any other item type is left alone. Selection is set to true no matter what
        /// isChecked is, and the returned count stays at its initial 0.
        /// </summary>
        int Checked(List<AttachmentsModelVM> items, bool isChecked)
        {
            var result = 0;

            foreach (var item in items)
            {
                foreach (var it in item.ItemsFilter)
                {
                    if (it is AttachPhotoModel attachment)
                    {
                        attachment.IsSelected = true;
                    }
                    else if (it is AttachVideoModel attachment1)
                    {
                        attachment1.IsSelected = true;
                    }
                    else if (it is AttachAudioModel attachment2)
                    {
                        attachment2.IsSelected = true;
                    }
                    else if (it is AttachDocumentModel attachment3)
                    {
                        attachment3.IsSelected = true;
                    }
                    else if (it is AttachOtherDocModel attachment4)
                    {
                        attachment4.IsSelected = true;
                    }
                }
            }
            return result;
        }
        #endregion

        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            // A sender that is not a Window is ignored. Minimized and any other state leave the
            // size unchanged.
            var window = sender as Window;
            if (window != null)
            {
                if (window.WindowState == WindowState.Maximized)
                {
                    // When maximized, the main window is sized to the primary screen's maximum
                    // area from PrimaryScreen.
                    Application.Current.MainWindow.Width = PrimaryScreen.MaxAreaWidth;
                    Application.Current.MainWindow.Height = PrimaryScreen.MaxAreaHeight;
                }
                else if (window.WindowState == WindowState.Normal)
                {
                    // When restored to Normal, the window returns to the fixed 1100 x 620 size.
                    Application.Current.MainWindow.Width = 1100;
                    Application.Current.MainWindow.Height = 620;
                }
            }
        }
        protected override Size MeasureOverride(Size availableSize)
        {
            return base.MeasureOverride(availableSize);
        }

        private void ModernWindow_Closing(object sender, CancelEventArgs e)
        {
            // Closing is routed through a modal NewDiscountView owned by this window. The close
            // goes ahead only when the dialog returns true; false or null (closed without a
            // result) cancel it.
            NewDiscountView discountView = new NewDiscountView()
            {
                Owner = this
            };
            bool? b= discountView.ShowDialog();
            if (b != true)
            {
                e.Cancel = true;
            }
        }

        private void ModernWindow_Closed(object sender, EventArgs e)
        {
            // The instance lock is released only when the running application object is this
            // program's App type; otherwise nothing happens.
            if (Application.Current is App application)
            {
                application.ReleaseProgramInstanceLock();
            }
        }

        /// <summary>
        /// Startup after layout: it sets the title, registers the logon-success callback, starts
        /// the register check and a process-watch loop on the thread pool, initializes exception
        /// handling and the environment, hooks the updater relaunch, checks for updates, fetches
        /// activities, and finally schedules an icon fallback. Only FileLoadException is logged;
        /// other exceptions end the handler at the point of failure without a log line.
        /// </summary>
        private void ModernWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Title = AppService.Component.Components.AppConfig.Name;
                string curSiteName = AppService.Component.Components.AppConfig.Site.ToLower();
                // The callback handed to SetLogonSuccess opens account center V3 when the register
                // component reports a successful logon.
                CommonRegister.Helpers.ResourceDictionaryHelper.SetLogonSuccess(true, () => { UltData.Helper.ComRegisterHelper.ShowAccountCenterV3(); });

                // CheckRegisterCodeState runs on a thread-pool thread, so its event subscription
                // is made off the UI thread. Its handler marshals back through Execute.OnUIThread.
                Task.Factory.StartNew(() => { CheckRegisterCodeState(); });
                //检查itunes是否启动
                Task.Factory.StartNew(() =>
                {
                    // This loop never exits. Every 2000 ms it checks for the process named in the
                    // literal, and when that process is found it shows a warning on the UI thread
                    // and kills it. The task holds a thread-pool thread for the life of the
                    // process.
                    while (true)
                    {
                        if (MultProcessUtil.FindProcessByName("iTunes"))
                        {
                            Execute.OnUIThread(() =>
                            {
                                OkMessageDialogCustom.ShowMessage(AppService.Component.Components.LanSer.GetString("Main_Tips_Close_iTunes_when_running"), "", AppService.Component.Components.LanSer.GetString("btn_ok"), System.Windows.MessageBoxImage.Warning, System.Windows.Application.Current.MainWindow);
                                MultProcessUtil.KillProcess("iTunes");
                            });
                        }
                        Thread.Sleep(2000);
                    }
                });

                UltDataException.HandleException();

                UltData.ViewModels.MainViewModel.Instance.iTunesEnvInitializer();
                //Updater重启
                AgentSupportImpl.Instance().UpdaterInstallWillRelanchHandler -= OnUpdaterInstallWillRelanchHandler;
                // The relaunch handler is removed before being added, so a second Loaded event
                // does not attach it twice.
                AgentSupportImpl.Instance().UpdaterInstallWillRelanchHandler += OnUpdaterInstallWillRelanchHandler;
                // The pid passed to the updater comes from GetUpdatePID when that is positive,
                // otherwise from GetPID. Example: GetUpdatePID returns 0, so GetPID's value is
                // logged and used.
                var pid = AgentSupportImpl.Instance().GetUpdatePID();
                if (pid <= 0)
                {
                    pid = AgentSupportImpl.Instance().GetPID();
                }
                logger.Info($"-=-=CheckUpdateWithAutoCheck pid is {pid}");


                // The automatic update check receives the current UI culture, so its prompts match
                // the selected language.
                UpdateCom.Helpers.UpdaterHelper.CheckUpdateWithAutoCheck(lanService.CurrentInfo.Culture, pid, this);
                UltData.ViewModels.ActivityViewModel.Instance.GetActives(3);

                // Queued at ApplicationIdle, so it runs after pending layout and rendering work,
                // once any icon from markup would already be set. Only when Icon is still null
                // does it pick a pack URI: one site string gets its own icon, two others share a
                // second icon, and every remaining site gets ts.ico.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (this.Icon is null)
                    {

                        logger.Info("icon is null!!!");
                        // curSiteName was lowercased earlier, so these Equals checks compare
                        // against lowercase literals.
                        var IsUltfone = curSiteName.Equals("ultfone") || curSiteName.Equals("ultfonenet");

                        string iconUrlStr = curSiteName.Equals("4ddignet") ? "pack://application:,,,/Themes/Icon/4ddignet.ico" : (IsUltfone ? "pack://application:,,,/Themes/Icon/any.ico" : "pack://application:,,,/Themes/Icon/ts.ico");

                        this.Icon = new BitmapImage(new Uri(iconUrlStr, UriKind.RelativeOrAbsolute));
                        logger.Info("icon set ok!!!");
                    }
                }), DispatcherPriority.ApplicationIdle);
            }
            catch (Exception ex)
            {
                if (ex is FileLoadException)
                {
                    logger.Info("Load dll File Failed: " + ex);
                }
            }
        }
        /// <summary>
        /// Before the updater relaunches, the GA close report is uploaded and the program is closed
        /// through GlobalVariableManager.FlashBack.
        /// </summary>
        private void OnUpdaterInstallWillRelanchHandler(object sender, EventArgs args)
        {
            UltData.Manager.SendGAManager.GetInstance().UploadClose();
            GlobalVariableManager.FlashBack.CloseProgram();
        }
        private void BugSplat_HappendBugSplateEvent(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs only on CN sites. It first sets the logged-in flags if account center V3 reports
        /// the feature as usable, then subscribes to DllWeblog's register-validity event and
        /// triggers another CanUseFeatureAccountCenterV3 check.
        /// </summary>
        private void CheckRegisterCodeState()
        {
            if (!UltData.Helper.SiteConfigHelper.IsCnSite())
                return;

            string regEmail;
            if (ComRegisterHelper.CanUseFeatureAccountCenterV3(out regEmail))
            {
                // A usable feature sets all four flags to the registered, logged-in state;
                // otherwise only a null-email line is logged and the flags are left as they were.
                logger.Info("User email(Start): " + ComRegisterHelper.GetUserEmail());
                MainViewModel.Instance.IsRegister.Value = true;
                MainViewModel.Instance.NonRegister.Value = false;
                MainViewModel.Instance.IsLoginIn.Value = true;
                MainViewModel.Instance.IsLoginOut.Value = false;
            }
            else
            {
                logger.Info("User email(Start): null");
            }
            DllWeblog.Instance().CheckRegisterValidEvent += (p, q) =>
            {
                // The event may arrive on any thread, so every flag change and GA report in this
                // handler is marshalled onto the UI thread.
                Execute.OnUIThread(() => 
                {
                    // Success sets the flags, records the register state with GA, ends the
                    // first-check window, and returns. Error results send a GA report and fall
                    // through to the first-check block. RegError returns right after reporting, so
                    // it never clears flags. Invalid and UseBuyCode report nothing but still reach
                    // the block.
                    switch (q)
                    {
                        case RegisterResult.Success:
                            MainViewModel.Instance.IsRegister.Value = true;
                            MainViewModel.Instance.NonRegister.Value = false;
                            MainViewModel.Instance.IsLoginIn.Value = true;
                            MainViewModel.Instance.IsLoginOut.Value = false;
                            logger.Info("isFirstCheckRegister:" + isFirstRegister);
                            SendGAManager.GetInstance().SetRegisterState(true);
                            isFirstRegister = false;
                            return;
                        case RegisterResult.DataError1:
                        case RegisterResult.DataError2:
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.TypeRegistrationFailed, "");
                            break;
                        case RegisterResult.TimeOut:
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.RegisteredOverdueExpired, "");
                            break;
                        case RegisterResult.AccountOver:
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.OverlimitPC, "");
                            break;
                        case RegisterResult.BlackList:
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.Blacklist, "");
                            break;
                        case RegisterResult.LocalNoCodeError:
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.NoOrder, "");
                            break;
                        case DllWrapper.Register.RegisterResult.UUIDOver:
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.OverlimitiDevice, "");
                            break;
                        case DllWrapper.Register.RegisterResult.RegError://反注册
                            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.TypeRegistrationFailed, "");
                            return;
                        case DllWrapper.Register.RegisterResult.Invalid:
                            break;
                        case DllWrapper.Register.RegisterResult.UseBuyCode:
                            break;
      

                    }

                    // Only the first non-success result clears the flags and removes the stored
                    // register info. Example: a first TimeOut sends its GA report, clears the
                    // flags and calls RemoveRegisterInfo; a later TimeOut only sends the report.
                    if (isFirstRegister && q != RegisterResult.Success)
                    {
                        SendGAManager.GetInstance().SetRegisterState(false);
                        MainViewModel.Instance.IsRegister.Value = false;
                        MainViewModel.Instance.NonRegister.Value = true;
                        MainViewModel.Instance.IsLoginIn.Value = false;
                        MainViewModel.Instance.IsLoginOut.Value = true;
                        DllWeblog.Instance().RemoveRegisterInfo();

                    }
                    // Whatever the first result was, later results are no longer treated as first.
                    isFirstRegister = false;
                });

            };
            string localCode4;
            ComRegisterHelper.CanUseFeatureAccountCenterV3(out localCode4);
        }

        /// <summary>
        /// The sender is expected to be a Run; its text becomes the configured application name
        /// once it loads.
        /// </summary>
        private void AppName_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as Run).Text = AppService.Component.Components.AppConfig.Name;
        }


        #region Register
        /// <summary>
        /// Attaches the classic register callbacks and is called only from the constructor, when
        /// account center V3 is off. The three URL actions are detached before being attached, so
        /// they fire once per event.
        /// </summary>
        private void LoadRegisterCommand()
        {
            CommonUrlAction.BuyProductAction -= _registerHelper_BuyProductAction;
            CommonUrlAction.ThanksRegisterAction -= _registerHelper_RegisterSuccessNaviWebUrlAction;
            CommonUrlAction.UnRegisterSuccessAction -= _registerHelper_UnRegisterSuccessAction;
            CommonUrlAction.BuyProductAction += _registerHelper_BuyProductAction;
            CommonUrlAction.ThanksRegisterAction += _registerHelper_RegisterSuccessNaviWebUrlAction;
            CommonUrlAction.UnRegisterSuccessAction += _registerHelper_UnRegisterSuccessAction;
            // Pack path of the success image shown by the shared register UI.
            ResourceDictionaryHelper.SetSuccessImagePath("/UltData;component/Themes/Images/iDevice/OK.png");
            CommonUrlAction.RegisterStateChangedAction += OnRegisterStateChanged;
        }

        /// <summary>
        /// Central handler for a new register result. It raises RegisterStateChangedEvent, stores
        /// the result, pushes IsRegistered to every data view model, then on the UI thread hides
        /// both upgrade indicators and sets the flags. Login flags come from
        /// ComRegisterHelper.IsLogin, separate from the register result. Finally it resets the
        /// cached tier and rechecks the upgrade offer.
        /// </summary>
        private void OnRegisterStateChanged(RegisterResult result, RegisterInfoModel info)
        {
            RegisterStateChangedEvent?.Invoke(null, (result == RegisterResult.Success));
            bool register = (result == RegisterResult.Success);
            RegisterResult = result;
            logger.Info(string.Format("OnRegisterStateChanged:{0}", result));
            // This runs on the caller's thread, before the UI-thread flag update below.
            SetAllDataRegitered(register);
            DispatcherHelper.SyncRunOnUI(() =>
            {
                // Both upgrade indicators are hidden here, so OnCheckPCUpgrade is the only thing
                // that can make one visible again.
                MainViewModel.Instance.ShowPCUpgradeIcon = Visibility.Collapsed;
                MainViewModel.Instance.ShowPCUpgrade = Visibility.Collapsed; ;
                MainViewModel.Instance.IsRegister.Value = register;
                MainViewModel.Instance.NonRegister.Value = !register;
                var isLogin = ComRegisterHelper.IsLogin();
                MainViewModel.Instance.IsLoginIn.Value = isLogin;
                MainViewModel.Instance.IsLoginOut.Value = !isLogin;
            });
            // Resetting to None forces the upgrade task to fetch the account's tier again instead
            // of reusing the previous account's.
            UserEamilAuth = TS.Common.Helper.GoodsAuth.None;
            OnCheckPCUpgrade(info?.RegisterEmail);
            string iCloudUnlockAccount;
            // The pay status is 3 when the feature is usable and 2 otherwise. The same number goes
            // to the uninstaller registry status, and the iCloud module receives it as a bool (3
            // gives true).
            int payStatus = ComRegisterHelper.CanUseFeatureAccountCenterV3(out iCloudUnlockAccount) ? 3 : 2;
            ICloudRecovery.Module.Helper.iCloudMethodAction.UpdatePayStatus(payStatus == 3, iCloudUnlockAccount, ComRegisterHelper.GetRegUserIdStr());
            TS.Common.Helper.UninstallerHelper.UpdateUserRegistryStatus(payStatus);
        }

        /// <summary>
        /// Refreshes the register menu text, forwards the culture to the agent, and rechecks the
        /// upgrade offer with a null email, which falls back to GetUserEmail. UserEamilAuth is not
        /// reset here, so a cached tier is reused. The account center language is switched only
        /// when V3 is in use.
        /// </summary>
        private void OnLanguageChangedEvent(object sender, AppService.Component.LanguageChangedEventArgs e)
        {
            UltData.ViewModels.MainViewModel.Instance.RegMenuText = UltData.Helper.ComRegisterHelper.GetRegMenuText();
            AgentSupportImpl.Instance().ChangedLanguage(e.NewValue.Culture);
            OnCheckPCUpgrade(null);
            if (ComRegisterHelper.IsUseAccountCenterV3())
            {
                AccountCenterV3.Services.AccountCenterManager.Instance.SwitchLanguage(e.NewValue.Culture, AgentSupportImpl.Instance().GetPID());
            }
        }

        /// <summary>
        /// Decides on the UI thread whether an upgrade lookup should run, then does the network
        /// work on a background task. It returns early for the fddig sub-product, for sites missing
        /// from _pcUpgradeDic (the lookup ignores case), and for register states that do not
        /// qualify. Exceptions in either part are logged, not rethrown.
        /// </summary>
        private void OnCheckPCUpgrade(string email)
        {
            try
            {
                if (UltData.ViewModels.MainViewModel.Instance.SubProductForFddig)
                {
                    return;
                }
                if (!_pcUpgradeDic.ContainsKey(AppService.Component.Components.AppConfig.Site))
                {
                    logger.Info(AppService.Component.Components.AppConfig.Site + " not have pc upgrade");
                    return;
                }

                // The lookup proceeds for Success with exactly one total PC, or for AccountOver
                // with any PC count. Example: Success with 2 PCs returns; AccountOver with 3 PCs
                // continues.
                if ((this.RegisterResult != RegisterResult.Success
                    || UltData.Helper.ComRegisterHelper.GetTotalPcNum() != 1) &&
                    this.RegisterResult != RegisterResult.AccountOver)
                {
                    return;

                }
                // PreferFairness hints the scheduler to run earlier-queued tasks first; the lookup
                // itself blocks only this background task.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The tier is fetched only while the cache is None. PCUpgradeHelper is
                        // initialized with this program's HTTP and log helpers before GetGoodsAuth
                        // is called.
                        if (this.UserEamilAuth == TS.Common.Helper.GoodsAuth.None)
                        {
                            TS.Common.Helper.PCUpgradeHelper.Instance.Init(new UltData.Helper.HttpRequestHelper(), new UltData.Helper.CommonLogImpl());
                            List<int> pids = AgentSupportImpl.Instance().GetAllPIDs();

                            // A null argument falls back to the registered user's email; if that
                            // is also null, the task stops without showing anything.
                            email = email == null ? UltData.Helper.ComRegisterHelper.GetUserEmail() : email;
                            if (email == null)
                            {
                                return;
                            }
                            // Duplicate pids are removed before the query. Example: pids [5, 5, 7]
                            // are sent as [5, 7].
                            var item = TS.Common.Helper.PCUpgradeHelper.Instance.GetGoodsAuth(pids.Distinct().ToArray(), email);
                            if (item == null)
                            {
                                logger.Info("get goods auth is null,email :" + email);
                                return;
                            }
                            this.UserEamilAuth = item.Auth_unit;
                        }
                        TS.Common.Helper.GoodsAuth goodsAuth = this.UserEamilAuth;
                        var infos = _pcUpgradeDic[AppService.Component.Components.AppConfig.Site];
                        // Only the first table entry is checked for the tier. The second entry
                        // must contain the same key, or item[goodsAuth] below throws and the catch
                        // logs it.
                        if (!infos[0].ContainsKey(goodsAuth))
                        {
                            logger.Info(string.Format("goods auth not contain {0}", goodsAuth));
                            return;
                        }

                        var pid = AgentSupportImpl.Instance().GetPID();

                        // One GoodsInfoParam is built per table entry, each pairing this program's
                        // pid with that entry's Id and Act_id.
                        List<TS.Common.Helper.GoodsInfoParam> condition = new List<TS.Common.Helper.GoodsInfoParam>();
                        foreach (var item in infos)
                        {

                            condition.Add(new TS.Common.Helper.GoodsInfoParam
                            {
                                Pid = pid,
                                Id = item[goodsAuth].Item1,
                                Act_id = item[goodsAuth].Item2
                            });
                        }

                        MainViewModel.Instance.PCGoodsInfos = TS.Common.Helper.PCUpgradeHelper.Instance.GetGoodsInfo(condition);
                        // Anything other than exactly two goods results, matching the two table
                        // entries, hides the offer by returning.
                        if (MainViewModel.Instance.PCGoodsInfos == null || MainViewModel.Instance.PCGoodsInfos.Count != 2)
                        {
                            logger.Info("get pc goods info is null");
                            return;
                        }

                        // The config value "ShowPCUpgraded" chooses the form: nonzero shows the
                        // small icon, and 0 shows the full prompt. A non-numeric value makes
                        // int.Parse throw, and the catch below logs it.
                        bool showed = int.Parse(UltData.Helper.ConfigHelper.GetKeyValue("ShowPCUpgraded")) != 0;
                        DispatcherHelper.SyncRunOnUI(() =>
                        {
                            if (showed)
                            {
                                MainViewModel.Instance.ShowPCUpgradeIcon = Visibility.Visible;
                            }
                            else
                            {
                                MainViewModel.Instance.ShowPCUpgrade = Visibility.Visible; ;
                            }

                        });
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex);
                    }

                }, TaskCreationOptions.PreferFairness);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Buy handler from the register UI. It records "RegisterPrompt" as the buy source, sends
        /// the GA reports, then routes the purchase. For the "tscn" and "nxzsw" sites, a
        /// non-TsProtocol click closes the register window and opens the embedded purchase dialog
        /// unless that dialog must be hidden, in which case the purchase link opens. TsProtocol
        /// clicks and every other site open the purchase link directly.
        /// </summary>
        private void _registerHelper_BuyProductAction(CommonRegister.Helpers.EnumBuyType byetype)
        {
            UltData.Helper.WriteReadDataHelper.WriteBuyOrRegisterInfo("RegisterPrompt", "BuyInfo");
            UltData.Manager.SendGAManager.GetInstance().SendGAReportAsyn(UltData.Manager.GACategory.BuyFrom, UltData.Manager.GAction.FromRegisterPrompt, "");
            CoreFunc allFunc = UltData.Helper.GAHelper.GetAllCoreFuncSource();
            // object.Equals compares the boxed enum values, so this is true only when the combined
            // core-function source is exactly Device_iCloud. That case sends the iCloud module's
            // labels; anything else sends this program's own labels.
            if (object.Equals(UltData.Manager.CoreFunc.Device_iCloud, allFunc))
            {
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(UltData.Manager.CoreFunc.Device_iCloud, null, 0, GACategory.AllPurchase, UltData.Manager.GAction.Click_Buy, new Dictionary<string, string>
                {
                    { "Label1", ICloudRecovery.Module.Helper.ICR_GAHelper.Click_Buy_Label1 },
                    { "Label2", ICloudRecovery.Module.Helper.ICR_GAHelper.Click_Buy_Label2 }
                }, null);
            }
            else
            {
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(UltData.Helper.GAHelper.GetAllCoreFuncSource(), null, 0, GACategory.AllPurchase, UltData.Manager.GAction.Click_Buy, new Dictionary<string, string>
                {
                    { "Label1", UltData.Helper.GAHelper.Click_Buy_Label1 },
                    { "Label2", UltData.Helper.GAHelper.Click_Buy_Label2 }
                }, null);
            }
            if (AppService.Component.Components.AppConfig.Site.ToLower().Equals("tscn"))
            {
                if (byetype != EnumBuyType.TsProtocol)
                {
                    NewRegisterBuyHelper.CloseRegisterWin();
                    if (TS.Common.Helper.EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)
                    {
                        AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.ProductPurchase);
                    }
                    else
                    {
                        TSEmbeddedPurchase.Helpers.TSChinesePurchaseBaseHelper.ShowPurchaseDialog();
                    }
                }
                else
                {
                    AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.ProductPurchase);
                }
            }
            else if( AppService.Component.Components.AppConfig.Site.ToLower().Equals("nxzsw"))
            {
                if (byetype != EnumBuyType.TsProtocol)
                {
                    CommonRegister.Helpers.NewRegisterBuyHelper.CloseRegisterWin();
                    if (TS.Common.Helper.EmbeddedPurchaseHelper.IsNeedHideEmbeddedPurchase)
                    {
                        AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.ProductPurchase);
                    }
                    else
                    {
                        TSEmbeddedPurchase.Helpers.TSChinesePurchaseBaseHelper.ShowPurchaseDialog();
                    }
                }
                else
                {
                    AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.ProductPurchase);
                }
            }
            else
            {
                AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.ProductPurchase);
            }
        }

        /// <summary>
        /// Register-success handler. It logs, opens the success link, and reports to GA. It then
        /// writes the first-register marker, updates pay status, sends a per-mode success report
        /// and a buy/register source report, runs the register limit checks, and finally marks all
        /// data as registered.
        /// </summary>
        private void _registerHelper_RegisterSuccessNaviWebUrlAction()
        {
            logger.Info("User email(Register success): " + UltData.Helper.ComRegisterHelper.GetUserEmail());
            AgentSupportImpl.Instance().JumpLink(TSCommon.ProductLinkType.RegisterSuccess);
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegisteredCode, GAction.RegistrationSuccess, "");
            try
            {
                // The first-register block runs until the config key is "1". That key is written
                // only when LanguageRegPath is non-empty, so with an empty path the block is
                // entered again on every success.
                if (ConfigHelper.GetKeyValue("GA_FirstRegister") != "1")
                {
                    if (!string.IsNullOrEmpty(GAHelper.LanguageRegPath))
                    {
                        string firstInstallDate = RegEditHelper.GetRegistryValue32(Microsoft.Win32.RegistryHive.LocalMachine, "SOFTWARE\\" + GAHelper.LanguageRegPath, "InstallDate");

                        string firstClickBuyDateStr = ConfigHelper.GetKeyValue("GA_FirstClickBuy");
                        string lastClickBuyDateStr = ConfigHelper.GetKeyValue("GA_LastClickBuy");
                        DateTime todayDate = DateTime.Today;


                        DateTime nowDate = DateTime.Now;

                        // Setting the key to "1" prevents this block from running on later
                        // successes.
                        UltData.Helper.ConfigHelper.AddKey("GA_FirstRegister", "1");
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in the registry or config reads is logged, and the rest of the success
                // handling still runs.
                logger.Info("Register success send GA ex: " + ex.ToString());
            }

            string iCloudUnlockAccount;
            int payStatus = ComRegisterHelper.CanUseFeatureAccountCenterV3(out iCloudUnlockAccount) ? 3 : 2;
            ICloudRecovery.Module.Helper.iCloudMethodAction.UpdatePayStatus(payStatus == 3, iCloudUnlockAccount, ComRegisterHelper.GetRegUserIdStr());
            TS.Common.Helper.UninstallerHelper.UpdateUserRegistryStatus(payStatus);

            // Exactly one GA success report goes out per recovery mode. The IM restore mode adds
            // the selected IM type as its label, or an empty label when nothing is selected.
            if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFormDevice, GAction.RegSucc, "Null");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoveriTunes, GAction.RegSucc, "Null");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.SystemRepair)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SystemRepair, GAction.RegSucc, "Null");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
            {
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RecoverFromiCloud, GAction.RegSucc, "Null");
            }
            else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.IMBackupRestore)
            {
                var imType = UltData.ViewModels.Manager.IMBackRestore.IMBackRestoreVM.Instance.SelectedItem;
                SendGAManager.GetInstance().SendGAReportAsyn(GACategory.SocialAppRestore, GAction.RegSucc, string.Format("{0}",imType?.IMType));
            }
            string codefrom = UltData.Helper.WriteReadDataHelper.ReadBuyOrRegisterInfo("BuyInfo");
            string registerform = UltData.Helper.WriteReadDataHelper.ReadBuyOrRegisterInfo("RegiterInfo");

            // Empty or whitespace sources become "NULL". Example: buy source "RegisterPrompt" with
            // no register source gives "RegisterPrompt_NULL_Success".
            string logtype = string.IsNullOrWhiteSpace(codefrom) ? "NULL" : codefrom;
            string regtype = string.IsNullOrWhiteSpace(registerform) ? "NULL" : registerform;

            string content = string.Concat(logtype, "_", regtype, "_Success");
            SendGAManager.GetInstance().SendGAReportAsyn(GACategory.RegistrationSuccessSituation, GAction.ClickBuyNowRegistrationSuccess, content);

            // The device register limit is checked only while the data management view is shown,
            // using the selected backup's UUID.
            if (UltData.ViewModels.MainViewModel.Instance.MainView is DataManageView)
            {
                RegisterLimitHelper.isRegDeviceLimit(UltData.ViewModels.RecoverFromDevice.DataSelectVM.Instance.iTunesBackupUUID);
            }

            // The account limit check runs only while signed in to iCloud, using that session's
            // user name.
            if (UltData.ViewModels.RecoverFromiCloud.SignIniCloudVM.Instance.HasLogin)
            {
                RegisterLimitHelper.iCloudAccountCheckLimit(UltData.ViewModels.RecoverFromiCloud.iCloudDataSelectVM.Instance.UserName);
            }

            logger.Info("_registerHelper_RegisterSuccessNaviWebUrlAction.SetAllDataRegitered:true");
            SetAllDataRegitered(true);
        }

        /// <summary>
        /// Pushes one registered flag into the app-data type entries, the attachment groups and
        /// each data view model singleton listed here. The empty catch swallows any exception, and
        /// assignments after the failing one are skipped.
        /// </summary>
        private void SetAllDataRegitered(bool value)
        {
            try
            {
                //attachment
                foreach (var item in AttachmentsVM.Instance.AppDataItems)
                {
                    foreach (var type in item.AppTypes)
                    {
                        type.IsRegistered = value;
                    }
                }
                AttachmentsVM.Instance.CalendarAttachItems.ForEach(x =>
                {
                    x.IsRegistered = value;
                });
                AttachmentsVM.Instance.MessageAttachItems.ForEach(x =>
                {
                    x.IsRegistered = value;
                });
                AttachmentsVM.Instance.NotesAttachItems.ForEach(x =>
                {
                    x.IsRegistered = value;
                });
                AttachmentsVM.Instance.ReminderAttachItems.ForEach(x =>
                {
                    x.IsRegistered = value;
                });
                //general
                CalendarVM.Instance.IsRegistered = value;
                CallVM.Instance.IsRegistered = value;
                FaceTimeVM.Instance.IsRegistered = value;
                ContactsVM.Instance.IsRegistered = value;
                //Messages
                MessageVM.Instance.IsRegistered = value;
                //Notes
                NoteVM.Instance.IsRegistered = value;
                //CallRecordings
                CallRecordingVM.Instance.IsRegistered = value;
                //Calculator
                CalculatorVM.Instance.IsRegistered = value;
                CalculatorMathNotesVM.Instance.IsRegistered = value;
                //Reminders
                RemindersVM.Instance.IsRegistered = value;
                //Safari
                SafariHistoryVM.Instance.IsRegistered = value;
                SafariBookmarkVM.Instance.IsRegistered = value;
                //VoiceTracking
                VoiceMailVM.Instance.IsRegistered = value;
                VoiceMemoVM.Instance.IsRegistered = value;
                //Line
                AttachmentsVM.Instance.LineAttachItems.ForEach(x =>
                {
                    x.IsRegistered = value;
                });
                AttachmentsVM.Instance.ViberAttachItems.ForEach(x =>
                {
                    x.IsRegistered = value;
                });
                AttachmentsVM.Instance.WeChatAttachItems.ForEach(x =>
                {
                    x.IsRegistered = value;
                });
                AttachmentsVM.Instance.WhatsAppAttachItems.ForEach(x =>
                {
                    x.IsRegistered = value;
                });
                AttachmentsVM.Instance.InstagramAttachItems.ForEach(x =>
                {
                    x.IsRegistered = value;
                });
                AttachmentsVM.Instance.KakaoTalkAttachItems.ForEach(x =>
                {
                    x.IsRegistered = value;
                });
                WeChatAccountVM.Instance.IsRegistered = value;
                LineAccountVM.Instance.IsRegistered = value;
                ViberAccountVM.Instance.IsRegistered = value;
                WhatsAppAccountVM.Instance.IsRegistered = value;
                ViberCallVM.Instance.IsRegistered = value;
                InstagramAccountVM.Instance.IsRegistered = value;
                KakaoTalkVM.Instance.IsRegistered = value;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Unregister handler. It switches the four flags to the unregistered, logged-out state and
        /// clears IsRegistered on the data view models. RegisterResult keeps its last stored value.
        /// </summary>
        private void _registerHelper_UnRegisterSuccessAction()
        {
            MainViewModel.Instance.IsRegister.Value = false;
            MainViewModel.Instance.NonRegister.Value = true;
            MainViewModel.Instance.IsLoginIn.Value = false;
            MainViewModel.Instance.IsLoginOut.Value = true;
            logger.Info("_registerHelper_UnRegisterSuccessAction.SetAllDataRegitered:false");
            SetAllDataRegitered(false);
        }

        #region New Register
        /// <summary>
        /// Account center V3 update entry. A logged-in call with sourceFrom 0 first logs out and
        /// clears account info. When the feature is usable, OnRegisterStateChanged gets the result;
        /// otherwise the unregister handler runs first, then OnRegisterStateChanged with the same
        /// result. The flags are then overwritten, with login following the IsLoggedIn argument.
        /// </summary>
        public void NewUpdatePayStatus(bool IsLoggedIn, RegisterResult rr, int sourceFrom)
        {
            if (IsLoggedIn && sourceFrom == 0)
            {
                NewRegisterBuyHelper.LogoutAndClearAccountInfo();
            }
            bool flag;
            string regEmail;
            flag = ComRegisterHelper.CanUseFeatureAccountCenterV3(out regEmail);
            LogHelper.WriteLog("AC3 mainwindow update: isLogin " + IsLoggedIn + ", isPay " + flag + ", sourceFrom " + sourceFrom);
            if (flag)
            {
                OnRegisterStateChanged(rr, new RegisterInfoModel() { RegisterEmail = regEmail });
            }
            else
            {
                _registerHelper_UnRegisterSuccessAction();
                OnRegisterStateChanged(rr, new RegisterInfoModel() { RegisterEmail = regEmail });
            }
            // These assignments replace the login flags that OnRegisterStateChanged set from
            // ComRegisterHelper.IsLogin with the values derived from the arguments.
            MainViewModel.Instance.IsRegister.Value = flag;
            MainViewModel.Instance.NonRegister.Value = !flag;
            MainViewModel.Instance.IsLoginIn.Value = IsLoggedIn;
            MainViewModel.Instance.IsLoginOut.Value = !IsLoggedIn;
            ICloudRecovery.Module.Helper.iCloudMethodAction.UpdatePayStatus(flag, regEmail, ComRegisterHelper.GetRegUserIdStr());
            // The account center poll stops when the user is logged out or has paid. Example:
            // logged in but not paid keeps the poll running.
            if (!IsLoggedIn || flag)
            {
                ComRegisterHelper.StopAccountCenterPoll();
            }
        }
        #endregion
        private void OnAppActivated(object sender, EventArgs e)
        {
            // Resumes the account center poll whenever the application regains focus;
            // OnAppDeactivated pauses it again.
            ComRegisterHelper.ResumeAccountCenterPoll();
        }

        private void OnAppDeactivated(object sender, EventArgs e)
        {
            // Pauses the account center poll while no window of this application is active.
            ComRegisterHelper.PauseAccountCenterPoll();
        }
        #endregion Register

    }
}
