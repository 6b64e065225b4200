/*
 * Keeps the export format chosen for each data type and the export folder, shared through a lazily
 * created singleton. LoadSettings rebuilds the combo list on the UI dispatcher, either from the
 * JSON file RecoverSetting.dat beside the executable or, when that file is absent, from built-in
 * defaults. It also marks PDF options usable only when a browser is detected. OnConfirm writes the
 * current state back to the file and sets settingChanged, so the next LoadSettings call reads the
 * file again; OnCancel reloads to drop unsaved edits. GetRecoverFormat and GetRecoverPath load
 * lazily before answering, and SetShowedDataTypes feeds the filter that hides combos for absent
 * data types.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.WindowsAPICodePack.Dialogs;
using AppService.VVM;
using Newtonsoft.Json;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Helper;
using UltData.Manager;
using UltData.Model.iCloud;
using UltData.ViewModels.RecoverFromDevice;

namespace UltData.ViewModels
{
    /// <summary>
    /// One format option in a combo. Content is an extension string such as ".pdf", which the
    /// loader matches by substring and Str2Enum by exact lowercase text; IsAvailable decides
    /// whether the option may become the current choice.
    /// </summary>
    public class ComboItemModel
    {
        string _content;
        public string Content
        {
            get { return _content; }
            set { _content = value; }
        }

        bool _isAvailable;
        public bool IsAvailable
        {
            get { return _isAvailable;}
            set { _isAvailable = value;  }
        }
    }

    /// <summary>
    /// One row of the settings dialog per data type. Newtonsoft writes these property names as the
    /// JSON keys in the settings file, so renaming a property stops older files from filling it.
    /// combo_current_index is the position of combo_current within combo_items.
    /// </summary>
    public class DataTypeCombo
    {
        public DataManageType combo_type { get; set; }
        public string combo_title { get; set; }
        public ObservableCollection<ComboItemModel> combo_items { get; set; }
        public ComboItemModel combo_current { get; set; }
        public int combo_current_index { get; set; }
        public Visibility combo_show { get; set; }
    }

    /// <summary>
    /// The whole object that is serialized to and read from the settings file.
    /// </summary>
    public class AllSettings
    {
        public ObservableCollection<DataTypeCombo> combos { get; set; }
        public string recoverPath { get; set; }
    }

    public class RecoverSettingVM : ViewModelBase
    {
        #region filed
        /// <summary>
        /// Guards singleton creation in Instance.
        /// </summary>
        private static readonly object _objLock = new object();
        private static RecoverSettingVM _instance;
        /// <summary>
        /// The settings file lives in the application base directory rather than a per-user folder.
        /// </summary>
        private string settingCfgFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RecoverSetting.dat");
        /// <summary>
        /// When this list is empty, LoadSettings leaves every combo's visibility as loaded or
        /// defaulted.
        /// </summary>
        private List<DataManageType> showedDataTypes = new List<DataManageType>();
        /// <summary>
        /// Starts true so the first LoadSettings always builds the list; OnConfirm sets it true
        /// again so the saved file is reread.
        /// </summary>
        private bool settingChanged = true;

        private ObservableCollection<DataTypeCombo> _allCombos = new ObservableCollection<DataTypeCombo>();
        private string _exportPath = string.Empty;
        RelayCommand _loadDialogCommand;
        RelayCommand _selectPathCommand;
        RelayCommand _openPathCommand;
        RelayCommand _cancelCommand;
        RelayCommand _confirmCommand;

        #endregion

        #region property
        /// <summary>
        /// Called with false on cancel and true on confirm, after the settings have been reloaded
        /// or saved.
        /// </summary>
        public Action<Nullable<bool>> CloseAction { get; set; }
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both passed the outer test from each creating an
        /// instance. The public constructor still allows separate instances that share nothing with
        /// this one.
        /// </summary>
        public static RecoverSettingVM Instance
        {
            get
            {                
                if (_instance == null)
                {                    
                    lock (_objLock)
                    {
                        if (_instance == null) { _instance = new RecoverSettingVM(); }
                    }                   
                }
                return _instance;
            }
        }

        /// <summary>
        /// LoadSettings replaces the whole collection with the deserialized one, so the setter
        /// raises a notification for bindings to pick up the new collection.
        /// </summary>
        public ObservableCollection<DataTypeCombo> AllCombos
        {
            get
            {
                return _allCombos;
            }
            set
            {
                _allCombos = value;
                RaisePropertyChanged("AllCombos");
            }
        }

        public string ExportPath
        {
            get { return _exportPath; }
            set { _exportPath = value; RaisePropertyChanged("ExportPath"); }
        }

        #endregion

        #region function

        public RecoverSettingVM()
        {

        }

        /// <summary>
        /// Opening the dialog forces a reload, so edits left unconfirmed from an earlier opening
        /// are discarded.
        /// </summary>
        public RelayCommand LoadDialogCommand
        {
            get
            {
                return _loadDialogCommand ?? (_loadDialogCommand = new RelayCommand(LoadDialog));
            }
        }

        void LoadDialog(object para)
        {
            LoadSettings(true);
        }

        /// <summary>
        /// Runs synchronously on the UI dispatcher because it clears and replaces collections that
        /// the view binds to. A full reload happens only when it is forced, the path is blank, no
        /// combos exist or settingChanged is set. Exceptions are logged and never surface, so the
        /// return value is always 0.
        /// </summary>
        public int LoadSettings(bool forceInit)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    if (forceInit || string.IsNullOrWhiteSpace(this.ExportPath) || this.AllCombos.Count <= 0||this.settingChanged)
                    {
                        // Clearing first means a failed read leaves an empty list and an empty
                        // path. settingChanged then stays true, so the next call tries again.
                        this.ExportPath = string.Empty;
                        this.AllCombos.Clear();
                        // Checked once per reload and applied to every combo below.
                        bool canExportPdf = CanExportPdf();
                        if (File.Exists(this.settingCfgFile))
                        {
                            var setting = JsonConvert.DeserializeObject<AllSettings>(File.ReadAllText(this.settingCfgFile));
                            this.AllCombos = setting.combos;
                            this.ExportPath = setting.recoverPath;
                            foreach (var each_combo in this.AllCombos)
                            {
                                // The saved file records availability as it was when written, so
                                // the PDF flag is refreshed to match the browser check made now.
                                var pdf_item = each_combo.combo_items.FirstOrDefault(x => x.Content.Contains(".pdf"));
                                if (pdf_item != null)
                                {
                                    pdf_item.IsAvailable = canExportPdf;
                                }

                         
                                // The deserialized combo_current is a separate object from the
                                // matching entry in combo_items, so its flag must be refreshed on
                                // its own as well.
                                if (each_combo.combo_current.Content.Contains(".pdf"))
                                {
                                    
                                    each_combo.combo_current.IsAvailable = canExportPdf;
                                }
                                // A saved choice that is no longer available falls back to the
                                // first available option. For example, Messages saved as ".pdf"
                                // with no browser now becomes ".html".
                                each_combo.combo_current = each_combo.combo_current.IsAvailable ? each_combo.combo_current : each_combo.combo_items.FirstOrDefault(x => x.IsAvailable);
                                // The index is found by case-insensitive Content match rather than
                                // IndexOf(combo_current), because the current item is not the same
                                // instance as the list entry. For example, ".html" in Messages
                                // [".html", ".pdf"] gives 0.
                                each_combo.combo_current_index = each_combo.combo_items.IndexOf(each_combo.combo_items.FirstOrDefault(x=>x.Content.Equals(each_combo.combo_current.Content, StringComparison.CurrentCultureIgnoreCase)));
                            }
                        }
                        else
                        {
                            this.LoadDefaultSettings(canExportPdf);
                        }
                        // Cleared only after a successful load, so a failure above keeps forcing
                        // reloads.
                        settingChanged = false;
                    }

                    // Applied on every call, even without a reload, so a newly set filter takes
                    // effect. The AllCombos notification is raised because DataTypeCombo does not
                    // report changes to combo_show itself.
                    if (this.showedDataTypes.Count > 0)
                    {
                        foreach (var each_combo in this.AllCombos)
                        {
                            each_combo.combo_show = showedDataTypes.Contains(each_combo.combo_type) ? Visibility.Visible : Visibility.Collapsed;
                        }
                        RaisePropertyChanged("AllCombos");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Info("RecoverSettingVM LoadSettings ex: " + ex.ToString());
                }
            });
            return 0;
        }

        /// <summary>
        /// Builds the fixed list of combos in display order, with the Desktop as the export path
        /// and PDF options gated by canExportPdf. Returns -1 after logging an exception, in which
        /// case any combos already added stay in the list.
        /// </summary>
        public int LoadDefaultSettings(bool canExportPdf)
        {
            try
            {
                // Combos are only added here, so the caller must clear AllCombos first, as
                // LoadSettings does.
                this.ExportPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.Contacts,
                    combo_title = "ListView_Parameter_Contacts",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".csv", IsAvailable=true},
                        new ComboItemModel(){Content = ".vcf", IsAvailable=true}
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.Messages,
                    combo_title = "ListView_Parameter_Messages",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf}
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.CallHistory,
                    combo_title = "ListView_Parameter_CallHistory",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                        new ComboItemModel(){Content = ".csv", IsAvailable=true}
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.Calendars,
                    combo_title = "ListView_Parameter_Calendar",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.Reminders,
                    combo_title = "ListView_Parameter_Reminders",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                       
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.Notes,
                    combo_title = "ListView_Parameter_Notes",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.Bookmarks,
                    combo_title = "ListView_Parameter_SafariBookmarks",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                        new ComboItemModel(){Content = ".csv", IsAvailable=true}
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.SafariHistory,
                    combo_title = "ListView_Parameter_SafariHistory",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                        new ComboItemModel(){Content = ".csv", IsAvailable=true}
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.Calculator,
                    combo_title = "CalculatorRecord",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                        new ComboItemModel(){Content = ".csv", IsAvailable=true}
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.FaceTime,
                    combo_title = "ListView_Parameter_FaceTime",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                        new ComboItemModel(){Content = ".csv", IsAvailable=true}
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.WhatsApp,
                    combo_title = "ListView_Parameter_WhatsAppMessage",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                    }
                });


                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.Line,
                    combo_title = "ListView_Parameter_LINEMessage",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.KakaoTalk,
                    combo_title = "kakaotalk",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                    }
                });

                this.AllCombos.Add(new DataTypeCombo()
                {
                    combo_type = DataManageType.Viber,
                    combo_title = "ListView_Parameter_ViberMessages",
                    combo_items = new ObservableCollection<ComboItemModel>()
                    {
                        new ComboItemModel(){Content = ".html", IsAvailable=true},
                        new ComboItemModel(){Content = ".pdf", IsAvailable=canExportPdf},
                    }
                });

                // ".html" is the first option in every default combo and is always available, so
                // each combo starts on ".html" at index 0 and is visible.
                foreach (var each_item in this.AllCombos)
                {
                    each_item.combo_current = each_item.combo_items.FirstOrDefault(x=>x.IsAvailable);
                    each_item.combo_current_index = each_item.combo_items.IndexOf(each_item.combo_current);
                    each_item.combo_show = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Logger.Info("RecoverSettingVM LoadDefaultSettings ex: " + ex.ToString());
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// PDF export counts as possible whenever browser detection returns a non-blank result.
        /// </summary>
        private bool CanExportPdf()
        {
            return !string.IsNullOrWhiteSpace(BrowserChecker.DetectAvailableBrowser());
        }

        public RelayCommand SelectPathCommand
        {
            get
            {
                return _selectPathCommand ?? (_selectPathCommand = new RelayCommand(OnSelectPath));
            }
        }

        /// <summary>
        /// Sends a click analytics event, then opens a single-folder picker that starts at the
        /// current path. ExportPath changes only when the user presses OK, and it is not written to
        /// the file until confirm.
        /// </summary>
        void OnSelectPath(object para)
        {
            try
            {
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0,
                                                   GACategory.Setting, GAction.Click_Select_Setting, new Dictionary<string, string>(), null);
                var dialog = new CommonOpenFileDialog()
                {
                    IsFolderPicker = true,
                    EnsurePathExists = true,
                    AllowNonFileSystemItems = false,
                    Multiselect = false,
                    ShowPlacesList = true,
                    DefaultDirectory = this.ExportPath,
                };

                if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                {
                    this.ExportPath = dialog.FileName;
                }
            }
            catch (Exception ex)
            {
                Logger.Info("RecoverSettingVM selPath ex: " + ex.ToString());
            }
        }

        public RelayCommand OpenPathCommand
        {
            get
            {
                return _openPathCommand ?? (_openPathCommand = new RelayCommand(OnOpenPath));
            }
        }

        /// <summary>
        /// Sends a click analytics event, then opens the folder through the shell. Nothing happens
        /// if the path is blank or the folder does not exist; errors are logged.
        /// </summary>
        void OnOpenPath(object para)
        {
            try
            {
                SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0,
                                                   GACategory.Setting, GAction.Click_Open_Setting, new Dictionary<string, string>(), null);
                if (!string.IsNullOrWhiteSpace(this.ExportPath) && Directory.Exists(ExportPath))
                {
                    System.Diagnostics.Process.Start(ExportPath);
                }
            }
            catch (Exception ex)
            {
                Logger.Info("RecoverSettingVM openPath ex: " + ex.ToString());
            }
        }

        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(OnCancel));
            }
        }

        /// <summary>
        /// Reloading from the file, or from defaults when no file exists, discards any changes made
        /// in the dialog before it closes with false.
        /// </summary>
        void OnCancel(object para)
        {
            this.LoadSettings(true);
            CloseAction?.Invoke(false);            
        }

        public RelayCommand ConfirmCommand
        {
            get
            {
                return _confirmCommand ?? (_confirmCommand = new RelayCommand(OnConfirm));
            }
        }
        /// <summary>
        /// Saves the combos and the path as JSON, including each option's IsAvailable and
        /// combo_show values. If the write throws, the dialog stays open because CloseAction runs
        /// only after the write. After closing, it sends one analytics event per combo carrying the
        /// data type and the chosen extension.
        /// </summary>
        void OnConfirm(object para)
        {
            try
            {
                var allsettings = new AllSettings() { combos = this.AllCombos, recoverPath = this.ExportPath };
                var setting_json = JsonConvert.SerializeObject(allsettings);
                File.WriteAllText(this.settingCfgFile, setting_json);
                // Makes the next LoadSettings reread the file just written, which refreshes PDF
                // availability and visibility.
                this.settingChanged = true;
                CloseAction?.Invoke(true);
                foreach (var item in AllCombos)
                {
                    SendGAManager.GetInstance().SendMultiCoreFuncLabelGAReportAsyn(GAHelper.GetAllCoreFuncSource(), null, 0,
                                                 GACategory.Setting, GAction.Click_Confirm_Setting, new Dictionary<string, string>() {
                                                 { "Label1", item?.combo_type.ToString() ?? ""}, { "Label2", item?.combo_current?.Content ?? "" } }, null);
                }
            }
            catch (Exception ex)
            {
                Logger.Info("RecoverSettingVM OnConfirm ex: " + ex.ToString());
            }
        }

        /// <summary>
        /// Loads only if needed. A data type with no combo, or a combo without a current choice,
        /// yields an empty string, which Str2Enum maps to RF_html.
        /// </summary>
        public RecoverFormat GetRecoverFormat(DataManageType dmt)
        {
            this.LoadSettings(false);
            var dmCombo = this.AllCombos.FirstOrDefault(x => x.combo_type == dmt);
            return this.Str2Enum(dmCombo?.combo_current?.Content ?? "");
        }

        /// <summary>
        /// Loads only if needed, so before any settings exist this returns the Desktop default.
        /// </summary>
        public string GetRecoverPath()
        {
            this.LoadSettings(false);
            return this.ExportPath;
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower. Any unrecognised or empty string falls
        /// back to RF_html, so ".PDF" gives RF_pdf and "" gives RF_html.
        /// </summary>
        private RecoverFormat Str2Enum(string formatStr)
        {
            RecoverFormat ret = RecoverFormat.RF_html;
            switch (formatStr.ToLower())
            {
                case ".html":
                    ret = RecoverFormat.RF_html;
                    break;
                case ".csv":
                    ret = RecoverFormat.RF_csv;
                    break;
                case ".vcf":
                    ret = RecoverFormat.RF_vcf;
                    break;
                case ".pdf":
                    ret = RecoverFormat.RF_pdf;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Replaces the visibility filter used by LoadSettings, and the filter takes effect on the
        /// next LoadSettings call. A List&lt;DiskFolder&gt; argument is treated as iCloud
        /// categories; anything else, including null, takes the data types from both of
        /// DataManageVM's item lists. Duplicate entries do no harm because the filter is only
        /// checked with Contains.
        /// </summary>
        public void SetShowedDataTypes(object datas = null)
        {
            try
            {
                this.showedDataTypes.Clear();
                if (datas is List<DiskFolder> iClouddatatypes)
                {
                    foreach (var each_data_type in iClouddatatypes)
                    {
                        this.showedDataTypes.Add(ConvertiCloudDataType(each_data_type.CategoryType));
                    }
                }
                else
                {
                    foreach (var item in DataManageVM.Instance.DataTypeItems)
                    {
                        this.showedDataTypes.Add(item.SwitchType);
                    }
                    foreach (var item in DataManageVM.Instance.ThreePartDataTypeItems)
                    {
                        this.showedDataTypes.Add(item.SwitchType);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Info("RecoverSettingVM SetShowedDataTypes ex: " + ex.ToString());
            }
        }

        /// <summary>
        /// Attachment categories map to their parent data type. None and any unlisted category map
        /// to iCloud, which has no combo among the defaults, so it reveals nothing.
        /// </summary>
        private DataManageType ConvertiCloudDataType(ICloudCategoryType icloudType)
        {
            DataManageType ret = DataManageType.iCloud;
            switch (icloudType)
            {
                case ICloudCategoryType.ICloudDisk:
                    ret = DataManageType.iCloud;
                    break;
                case ICloudCategoryType.ICloudPhoto:
                    ret = DataManageType.Photos;
                    break;
                case ICloudCategoryType.ICloudVideo:
                    ret = DataManageType.PhotoVideo;
                    break;
                case ICloudCategoryType.ICloudContact:
                    ret = DataManageType.Contacts;
                    break;
                case ICloudCategoryType.ICloudNote:
                    ret = DataManageType.Notes;
                    break;
                case ICloudCategoryType.ICloudNoteAttach:
                    ret = DataManageType.Notes;
                    break;
                case ICloudCategoryType.ICloudReminder:
                    ret = DataManageType.Reminders;
                    break;
                case ICloudCategoryType.ICloudCalendar:
                    ret = DataManageType.Calendars;
                    break;
                case ICloudCategoryType.ICloudCalendarAttach:
                    ret = DataManageType.Calendars;
                    break;
                case ICloudCategoryType.None:
                default:
                    break;
            }
            return ret;
        }
        #endregion
    }
}
