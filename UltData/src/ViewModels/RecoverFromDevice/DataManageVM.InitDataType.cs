/*
 * Drives the scan-and-analysis page. It builds the two lists of data-type entries, tracks scan
 * progress and lets the user stop the analysis after confirming. InitDataType fills DataTypeItems
 * with built-in categories and ThreePartDataTypeItems with app categories, each keyed by a
 * SwitchType. TypeNameLangChanged later rewrites each entry's display name from that key. Init
 * subscribes to language changes and to a messenger token that recounts found items over both
 * lists, so InitDataType must have run before that message arrives. Stopping goes to the iCloud or
 * the device selection view model, depending on the recovery mode.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using log4net;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using TS.ControlLibV2.Controls;
using TS.Foundation.Data.Backup;
using TS.MvvmLight.Messaging;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;

namespace UltData.ViewModels.RecoverFromDevice
{
    #region Override Methods
    /// <summary>
    /// <see cref="DataManageVM"/>
    /// </summary>
    public partial class DataManageVM : ViewModelBase
    {
        /// <summary>
        /// 获取停止分析的命令
        /// </summary>
        public RelayCommand StopAnalyseDataCommand
        {
            get
            {
                // The command is created on first access and cached in _stopAnalyseDataCommand, so
                // every binding that reads this property gets the same instance wired to
                // StopAnalyseData.
                return _stopAnalyseDataCommand = _stopAnalyseDataCommand ??
                   new RelayCommand(StopAnalyseData);
            }
        }

        /// <summary>
        /// 停止分析数据
        /// </summary>
        /// <param name="para"></param>
        private void StopAnalyseData(object para)
        {
            // Asks for confirmation in a dialog owned by the main window. The two buttons carry
            // the localized Stop and cancel captions instead of plain Yes/No, and every text is
            // looked up through the language service at the moment of the click.
            var res = TS.ControlLibV2.Controls.MessageBox.Show(Application.Current.MainWindow, Components.LanSer.GetString("StopScanTip2"), Components.LanSer.GetString("StopScanTip1"), System.Windows.MessageBoxButton.YesNo, MessageBoxImage.None, null, Components.LanSer.GetString("Stop"), Components.LanSer.GetString("btn_cancel"));
            // Only an explicit Yes continues. Cancelling or closing the dialog leaves the scan
            // running and none of the stopping state is touched.
            if (Equals(MessageBoxResult.Yes, res))
            {
                // The page is switched into its stopping state before the stop request is issued:
                // the button is disabled, IsStopping is raised and the tip shows the stopping
                // message while the stop call runs.
                StopAnalysisBtnEnable = false;
                IsStopping = true;
                ScanDownDataTip = Components.LanSer.GetString("Stopping_ScanningBackup_Tips");

                // 如果是这个 iCloud恢复的时候
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                {
                    // In iCloud mode the stop request goes to the iCloud selection view model.
                    ViewModels.RecoverFromiCloud.iCloudDataSelectVM.Instance.Stop();
                }
                else
                {
                    // Every other mode, device or iTunes, is stopped through
                    // DataSelectVM.StopOperate.
                    DataSelectVM.Instance.StopOperate();
                }
            }
        }

        /// <summary>
        /// 进度增长
        /// </summary>
        /// <param name="add"></param>
        public void ProgressIncrease(double add)
        {
            // Zero and negative increments are ignored, so this method never moves the progress
            // backwards.
            if (add > 0)
            {
                // 计算进度
                var tmep = this.PercentInternal + add;
                // The running total is capped at 100. For example, PercentInternal 98.5 plus 3.2
                // gives 101.7, which is stored and shown as 100.
                if (tmep > 100)
                    tmep = 100;

                // ScanPercent is the display value rounded to two decimals. PercentInternal keeps
                // full precision, so rounding does not pile up across many small increments: 40 +
                // 2.3456 shows 42.35 but stores 42.3456 for the next addition.
                ScanPercent = Math.Round(tmep, 2);
                PercentInternal = tmep;
            }
        }




        /// <summary>
        /// Sets the progress to an absolute value instead of adding to it, keeping ScanPercent and
        /// PercentInternal in step as ProgressIncrease does. Negative values are ignored. Unlike
        /// ProgressIncrease, no cap at 100 is applied here, so a value of 150 is stored as 150.
        /// </summary>
        public void SetProgressValue(double progress)
        {
            if (progress >= 0)
            {
                // 计算进度
                var tmep = progress;
               
                ScanPercent = Math.Round(tmep, 2);
                PercentInternal = tmep;
            }
        }

        /// <summary>
        /// Rebuilds both data-type lists from scratch, and the order of the Add calls is the order
        /// of the entries in each collection. The English TypeName literals stay until
        /// TypeNameLangChanged rewrites each one from its SwitchType. DataTypeItems ends with 19
        /// built-in entries and ThreePartDataTypeItems with 17 app entries.
        /// </summary>
        private void InitDataType()
        {
            // If either list is missing, both are replaced with new collections. Otherwise the
            // existing instances are cleared and refilled, so anything already holding them sees
            // the new entries.
            if (DataTypeItems == null  || ThreePartDataTypeItems==null)
            {
                DataTypeItems = new BindableCollection<DataModel>();
                ThreePartDataTypeItems = new BindableCollection<DataModel>();
            }
            else
            {
                DataTypeItems.Clear();
                ThreePartDataTypeItems.Clear();
            }

            // The first four entries are tagged DataCategory.VideoPhoto.
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Photo",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Photos.png",
                DataType = BackupOptionType.Photos,
                SwitchType = DataManageType.Photos,
                DataCategoryType = DataCategory.VideoPhoto
            });
            // Each entry pairs a BackupOptionType (DataType) with a DataManageType (SwitchType).
            // The SwitchType is what TypeNameLangChanged switches on.
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Photo Videos",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/PhotoVideo.png",
                DataType = BackupOptionType.PhotoVideo,
                SwitchType = DataManageType.PhotoVideo,
                DataCategoryType = DataCategory.VideoPhoto
            });
            // TvVideo and MusicAudio reuse the Photos icon.
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "TvVideo",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Photos.png",
                DataType = BackupOptionType.Videos,
                SwitchType = DataManageType.Videos,
                DataCategoryType = DataCategory.VideoPhoto
            });
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "MusicAudio",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Photos.png",
                DataType = BackupOptionType.AudioMusic,
                SwitchType = DataManageType.Music,
                DataCategoryType = DataCategory.VideoPhoto
            });
            // Messages through Call History are tagged DataCategory.SmsCallHistory.
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Messages",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Messages.png",
                DataType = BackupOptionType.SMS_MMS_iMessage,
                SwitchType = DataManageType.Messages,
                   DataCategoryType=DataCategory.SmsCallHistory
            });
            // Attachment entries set a SwitchType and a category but no DataType, so only
            // SwitchType tells them apart from their base entry.
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Messages & attachments",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Messages.png",
                SwitchType = DataManageType.MessagesAttachment,
                   DataCategoryType = DataCategory.SmsCallHistory
            });
            // Contacts, Voicemail and Voice Memos each set all three keys like the Messages entry.
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Contacts",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Contacts.png",
                DataType = BackupOptionType.Contacts,
                SwitchType = DataManageType.Contacts,
                   DataCategoryType = DataCategory.SmsCallHistory
            });
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Voicemail",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Voicemail.png",
                DataType = BackupOptionType.Voicemail,
                SwitchType = DataManageType.Voicemails,
                   DataCategoryType = DataCategory.SmsCallHistory
            });
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Voice Memos",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/VoiceMemos.png",
                DataType = BackupOptionType.Recordings,
                SwitchType = DataManageType.VoiceMemos,
                   DataCategoryType = DataCategory.SmsCallHistory
            });

            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Call History",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Phone.png",
                DataType = BackupOptionType.CallHistory,
                SwitchType = DataManageType.CallHistory,
                DataCategoryType=DataCategory.SmsCallHistory
            });
            // Notes through Safari bookmarks are tagged DataCategory.MemOther.
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Notes",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Notes.png",
                DataType = BackupOptionType.Notes,
                SwitchType = DataManageType.Notes,
                DataCategoryType=DataCategory.MemOther
            });
            // Like Messages & attachments, the Notes, Reminders and Calendar attachment entries
            // leave DataType unassigned.
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Notes & attachments",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Notes.png",

                SwitchType = DataManageType.NotesAttachment,
                  DataCategoryType = DataCategory.MemOther
            });
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Reminders",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Reminders.png",
                DataType = BackupOptionType.Reminders,
                SwitchType = DataManageType.Reminders,
                DataCategoryType = DataCategory.MemOther
            });
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Reminders & attachments",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Reminders.png",

                SwitchType = DataManageType.RemindersAttachment,
                DataCategoryType = DataCategory.MemOther
            });
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Calendar",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Calendar.png",
                DataType = BackupOptionType.Calendar,
                SwitchType = DataManageType.Calendars,
                DataCategoryType = DataCategory.MemOther
            });
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Calendar & attachments",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Calendar.png",
                SwitchType = DataManageType.CalendarsAttachment,
                DataCategoryType = DataCategory.MemOther
            });
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Safari History",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Safari.png",
                DataType = BackupOptionType.SafariHistory,
                SwitchType = DataManageType.SafariHistory,
                DataCategoryType = DataCategory.MemOther
            });
            // The display literal is replaced by the RecoverDevice_DataSelect_SafariBookmarks
            // string once TypeNameLangChanged runs for this entry.
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Safari BoomMarks",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Safari.png",
                DataType = BackupOptionType.Bookmarks,
                SwitchType = DataManageType.Bookmarks,
                DataCategoryType = DataCategory.MemOther
            });
            // FaceTime is appended after the MemOther entries but is tagged SmsCallHistory, so its
            // category does not follow from its position in the list.
            DataTypeItems.Add(new DataModel()
            {
                TypeName = "Face Time",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/FaceTime.png",
                DataType = BackupOptionType.FaceTime,
                SwitchType = DataManageType.FaceTime,
                DataCategoryType = DataCategory.SmsCallHistory
            });

            // Third-party entries set no DataCategoryType. As in the built-in list, the plain
            // entry carries a BackupOptionType and its attachment entry usually does not.
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "WhatsApp",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/WhatsApp.png",
                DataType = BackupOptionType.WhatsAppMessages,
                SwitchType = DataManageType.WhatsApp,
            });
            // The attachment entries for WhatsApp, LINE, Instagram, KakaoTalk and WeChat set only
            // SwitchType besides name and icon.
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "WhatsApp & attachments",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/WhatsApp.png",

                SwitchType = DataManageType.WhatsAppAttachment,
            });
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "LINE",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/LINE.png",
                DataType = BackupOptionType.LINE,
                SwitchType = DataManageType.Line,
            });
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "LINE & attachments",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/LINE.png",


                SwitchType = DataManageType.LineAttachment,
            });
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "Messenger",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Messenger.png",
                DataType = BackupOptionType.FacebookMessenger,
                SwitchType = DataManageType.Messenger,

            });
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "Instagram",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/LINE.png",

                DataType = BackupOptionType.Instagram,
                SwitchType = DataManageType.Instagram,
            });

            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "Instagram & attachments",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/LINE.png",
                SwitchType = DataManageType.InstagramAttachment,
            });
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "KakaoTalk",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Kakaotalk.png",
                DataType = BackupOptionType.KakaoTalk,
                SwitchType = DataManageType.KakaoTalk,
            });
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "KakaoTalk & attachments",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Kakaotalk.png",

                SwitchType = DataManageType.KakaoTalkAttachment,
            });

            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "WeChat",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/WeChat.png",
                DataType = BackupOptionType.WeChatMessages,
                SwitchType = DataManageType.WeChat,

            });
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "WeChat & attachments",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/WeChat.png",

                SwitchType = DataManageType.WeChatAttachment,
            });
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "Viber",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Viber.png",
                DataType = BackupOptionType.ViberMessages,
                SwitchType = DataManageType.Viber,
            });
            // Unlike the other attachment entries, Viber & attachments carries the same DataType
            // as the Viber entry, so only SwitchType distinguishes the two.
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "Viber & attachments",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/Viber.png",
                DataType = BackupOptionType.ViberMessages,
                SwitchType = DataManageType.ViberAttachment,
            });
            // The four app media entries each have their own DataType and SwitchType and share the
            // OtherApp icon.
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "App Photos",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/OtherApp.png",
                DataType = BackupOptionType.AppPhotos,
                SwitchType = DataManageType.AppPhotos,
            });

            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "App Videos",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/OtherApp.png",
                DataType = BackupOptionType.AppVideos,
                SwitchType = DataManageType.AppVideos,
            });
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "App Audio",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/OtherApp.png",
                DataType = BackupOptionType.AppAudios,
                SwitchType = DataManageType.AppAudios,
            });
            ThreePartDataTypeItems.Add(new DataModel()
            {
                TypeName = "App Documents",
                ImgPath = "/UltData;component/Themes/Images/DataTypes/OtherApp.png",
                DataType = BackupOptionType.AppDocuments,
                SwitchType = DataManageType.AppDocuments,
            });
        }

        /// <summary>
        /// Sets up the two subscriptions this view model relies on. The language service is
        /// resolved from the IoC container, and if none is returned the language hookup is skipped.
        /// </summary>
        private void Init()
        {
            // 注册语言切换
            _languageSer = IoC.Get<ILanguageService>();
            if (_languageSer != null)
            {
                // Removing the handler before adding it keeps a single subscription even when Init
                // runs more than once.
                _languageSer.LanguageChangedEvent -= this.LanguageChangedEventHandler;
                _languageSer.LanguageChangedEvent += this.LanguageChangedEventHandler;
            }
            // 注册扫描进度更新显示
            Messenger.Default.Register<bool>(this, MessengerToken.DataManageFindFileCount, p =>
            {
                // The bool payload is ignored; the message only triggers a recount, summing
                // TypeDataCount over both lists. Both lists must therefore already exist.
                this.FindFileCount = DataTypeItems.Sum(x => x.TypeDataCount) + ThreePartDataTypeItems.Sum(x => x.TypeDataCount);
                // The count is placed into the localized FindItemsCount format string.
                FindFileCountText = string.Format(Components.LanSer.GetString("FindItemsCount"), FindFileCount);

                // The size text comes from _findFileSizeTmp formatted by FileSizeHelper. It is
                // cached in _fileSize so a later language switch can rebuild the size text without
                // recomputing it.
                _fileSize = FileSizeHelper.GetFileSize(_findFileSizeTmp);
                // Strips the unit to keep only the number. GB, MB and KB are removed before the
                // bare B, because removing B first would leave a stray G, M or K behind. If the
                // helper returned 1.5GB, FindFileSize becomes 1.5.
                FindFileSize = _fileSize.Replace("GB", "").Replace("MB", "").Replace("KB", "").Replace("B", "");
                // The full string, unit included, goes into the localized FindSize text.
                FindFileSizeText = string.Format(Components.LanSer.GetString("FindSize"), _fileSize);
            }, true);
        }

        /// <summary>
        /// Re-applies every language-dependent string after a switch: first the mode-specific tips
        /// and every entry's name inside the UI-thread block, then the count and size texts, then
        /// the scan title.
        /// </summary>
        public void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            Execute.OnUIThread(() =>
            {
                // The empty-result tip differs per recovery mode: TipsOne for device, TipsTwo for
                // iTunes, TipsThree for iCloud. Any other mode leaves both tips as they are.
                if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromDevice)
                {
                    // DataRevTipText is written through the DataManageVM.Instance singleton, while
                    // ScanDownDataTip is written on this instance.
                    DataManageVM.Instance.DataRevTipText = Components.LanSer.GetString("ListView_Text_DontFindData_TipsOne");
                    ScanDownDataTip = Components.LanSer.GetString("RecoverDevice_Analysis_Scaning");
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiTunes)
                {
                    DataManageVM.Instance.DataRevTipText = Components.LanSer.GetString("ListView_Text_DontFindData_TipsTwo");
                    ScanDownDataTip = Components.LanSer.GetString("RecoverDevice_Analysis_Scaning");
                }
                else if (MainViewModel.Instance.DataRecoveryMode == DataRecoveryMode.FromiCloud)
                {
                    DataManageVM.Instance.DataRevTipText = Components.LanSer.GetString("ListView_Text_DontFindData_TipsThree");
                    // For iCloud, the scan tip depends on whether local files are being scanned or
                    // the data is still being downloaded.
                    ScanDownDataTip = ViewModels.RecoverFromiCloud.iCloudListVM.Instance.IsScanLocalFile ? Components.LanSer.GetString("iCloud_IsScanningWaiting") : Components.LanSer.GetString("iCloud_IsDownloadingWaiting");
                }

                // 重新翻译         
                if (DataTypeItems != null)
                {
                    // Each entry is renamed in place from its SwitchType. Null lists are skipped,
                    // so a language switch before InitDataType does not fail here.
                    foreach (var item in DataTypeItems)
                    {
                        TypeNameLangChanged(item);
                    }
                }
                // The app list is renamed through the same mapping as the built-in list.
                if (ThreePartDataTypeItems != null)
                {
                    foreach (var item in ThreePartDataTypeItems)
                    {
                        TypeNameLangChanged(item);
                    }
                }
            });

            // These two texts are built outside the UI-thread block from the cached _fileSize and
            // FindFileCount, not recounted. Only the surrounding localized format changes.
            FindFileSizeText = string.Format(Components.LanSer.GetString("FindSize"), _fileSize);
            FindFileCountText = string.Format(Components.LanSer.GetString("FindItemsCount"), this.FindFileCount);

            // 刷新停止分析的标题
            RefreshSacnTitle();
        }

        /// <summary>
        /// Maps an entry's SwitchType to its localized display name and overwrites TypeName. The
        /// cases cover more types than InitDataType creates, such as the calculator, call recording
        /// and ViberCall types. A SwitchType with no case, and Tango, leave TypeName unchanged.
        /// </summary>
        private void TypeNameLangChanged(DataModel item)
        {
            switch (item.SwitchType)
            {
                #region 照片&视频

                // Photos and PhotoVideo use RecoverDevice_DataSelect keys, while Videos and Music
                // use the same keys as their English literals in InitDataType.
                case DataManageType.Photos: // 照片
                    item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Photo");
                    break;

                case DataManageType.PhotoVideo: // 照片-视频
                    item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_PhotoVideo");
                    break;
                case DataManageType.Videos: // 电影&视频
                    item.TypeName = Components.LanSer.GetString("TvVideo");
                    break;

                case DataManageType.Music: // 音乐
                    item.TypeName = Components.LanSer.GetString("MusicAudio");
                    break;
              
                #endregion


                #region 短信&通讯录&通话记录

                // Contacts, call history, voicemail and voice memos use RecoverDevice_DataSelect
                // keys, while messages use ListView_Parameter keys.
                case DataManageType.Contacts: // 通讯录
                    item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Contacts");
                    break;

                case DataManageType.Messages: // 短信
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_Messages");
                    break;
                case DataManageType.MessagesAttachment: // 短信-附件
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_MessageAttachements");
                    break;
                case DataManageType.CallHistory: // 通话记录
                    item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_CallHistory");
                    break;


                case DataManageType.Voicemails: // 语音邮件
                    item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_Voicemail");
                    break;

                case DataManageType.VoiceMemos: // 语音备忘录
                    item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_VoiceMemos");
                    break;

                #endregion

                #region 备忘录&日历&书签...

                // Each base type and its attachment type map to separate keys, so renaming one
                // never touches the other.
                case DataManageType.Notes: // 备忘录
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_Notes");
                    break;

                case DataManageType.NotesAttachment: // 备忘录-附件
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_NoteAttachements");
                    break;


                // The calculator and call recording cases handle types that InitDataType does not
                // add to either list.
                case DataManageType.Calculator: // 计算器
                    item.TypeName = Components.LanSer.GetString("CalculatorRecord");
                    break;
                case DataManageType.CalculatorMathNotes: // 计算器算题笔记
                    item.TypeName = Components.LanSer.GetString("CalculatorMathNotes");
                    break;
                case DataManageType.CalculatorAttachement: // 计算器算题笔记附件
                    item.TypeName = Components.LanSer.GetString("CalculatorAttachements");
                    break;

                case DataManageType.CallRecording: // 电话录音
                    item.TypeName = Components.LanSer.GetString("CallLogs");
                    break;
                case DataManageType.CallRecordingAttachment: // 通话录音-附件
                    item.TypeName = Components.LanSer.GetString("CallRecordingAttachment");
                    break;

                // Reminders and calendars follow the same base and attachment key pattern as
                // notes.
                case DataManageType.Reminders: // 提醒事项
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_Reminders");
                    break;
                case DataManageType.RemindersAttachment: // 提醒事项-附件
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_ReminderAttachements");
                    break;

                case DataManageType.Calendars: // 日历
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_Calendar");
                    break;
                case DataManageType.CalendarsAttachment: // 日历-附件
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_CalendarAttachements");
                    break;

                // Safari history, bookmarks and FaceTime use RecoverDevice_DataSelect keys.
                case DataManageType.SafariHistory: // Safari浏览记录
                    item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_SafariHistory");
                    break;

                case DataManageType.Bookmarks: // Safari书签
                    item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_SafariBookmarks");
                    break;

                case DataManageType.FaceTime: // Face time
                    item.TypeName = Components.LanSer.GetString("RecoverDevice_DataSelect_FaceTime");
                    break;

                // Besides renaming the entry, the iCloud case relocalizes each filter of the
                // iCloud item in AttachmentsVM, using each filter's own TypeKey.
                case DataManageType.iCloud:
                    item.TypeName = Components.LanSer.GetString("iCloud");
                    var hoyDy = ViewModels.Manager.Attachments.AttachmentsVM.Instance.AppDataItems.FirstOrDefault(x => x.AppmediaType == FileMediaType.iCloud);
                    // If AttachmentsVM has no iCloud item, only the entry itself is renamed.
                    if (hoyDy != null)
                    {
                        foreach (var res in hoyDy.FilterList)
                        {
                            res.TypeName = Components.LanSer.GetString(res.TypeKey);
                        }
                    }

                    break;
                
                #endregion

                // 其它应用
                case DataManageType.AppPhotos:
                    // The four app media types map to their own other_app keys.
                    item.TypeName = Components.LanSer.GetString("other_app_photos");
                    break;
                case DataManageType.AppVideos:
                    item.TypeName = Components.LanSer.GetString("other_app_vidoes");
                    break;
                case DataManageType.AppAudios:
                    item.TypeName = Components.LanSer.GetString("other_app_audio");
                    break;
                case DataManageType.AppDocuments:
                    item.TypeName = Components.LanSer.GetString("other_app_documents");
                    break;


                // Each messaging app type pairs a message key with an attachment key.
                case DataManageType.WhatsApp:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_WhatsAppMessage");
                    break;

                case DataManageType.WhatsAppAttachment:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_WhatsAppAttachements");
                    break;

                case DataManageType.KakaoTalk:
                    // KakaoTalk uses lowercase kakaotalk keys rather than the ListView_Parameter
                    // prefix.
                    item.TypeName = Components.LanSer.GetString("kakaotalk");
                    break;

                case DataManageType.KakaoTalkAttachment:
                    item.TypeName = Components.LanSer.GetString("kakaotalk_attachments");
                    break;

                case DataManageType.Instagram:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_InstagramMessage");
                    break;
                case DataManageType.InstagramAttachment:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_InstagramAttachements");
                    break;
                case DataManageType.Viber:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_ViberMessages");
                    break;

                case DataManageType.ViberAttachment:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_ViberAttachements");
                    break;
                // ViberCall has a name mapping even though neither list built by InitDataType
                // contains it.
                case DataManageType.ViberCall:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_ViberCalls");
                    break;

                case DataManageType.Line:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_LINEMessage");
                    break;

                case DataManageType.LineAttachment:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_LINEAttachements");
                    break;

                // Messenger has only a message key, matching InitDataType, which adds no Messenger
                // attachment entry.
                case DataManageType.Messenger:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_Messenger");
                    break;

                case DataManageType.WeChat:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_WeChatMessage");
                    break;

                case DataManageType.WeChatAttachment:
                    item.TypeName = Components.LanSer.GetString("ListView_Parameter_WeChatAttachements");
                    break;

                // Tango
                case DataManageType.Tango:
                    // Tango keeps whatever TypeName it already has.
                    break;
            }
        }
    }
    #endregion
}
