/*
 * Lets the user pick HEIC or EPUB files for conversion, through a file dialog or by drag and drop,
 * and hands each path to ConvertListVM.AddToList. A single shared instance holds functionType,
 * which ConvertHomeVM sets before switching to this page. functionType decides the title text, the
 * dialog filter and the wording of the error messages. Both entry points record the list's count
 * before adding. If nothing was added they show an error chosen from the status of the last path
 * tried; otherwise they switch to the list page and call AddFinish. RecognizeAdd expands a folder
 * into its top-level files and turns exceptions into status codes.
 */
using AppService.Component;
using AppService.Core;
using AppService.VVM;
using System;
using System.IO;
using TS.ControlLibV2.Interfaces;
using TS.MvvmLight.Command;
using UltData.Enum;
using UltData.Manager;
using UltData.ViewModels.FormatConvert;
using UltData.Themes.Controls;
using System.Windows.Forms;
using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;
using static UltData.ViewModels.MainViewModel;

namespace UltData.ViewModels.FormatConvert
{
	/// <summary>
	/// Dropped paths arrive in DropFiles through IDragDropFiles; paths picked in the dialog arrive
	/// through AddFileCommand.
	/// </summary>
	public class ConvertAddVM:ViewModelBase,IDragDropFiles
    {
        /// <summary>
        /// language changed service
        /// </summary>
        private ILanguageService _languageSer;

        /// <summary>
        /// instance of vm
        /// </summary>
        private static ConvertAddVM _instance = null;
        /// <summary>
        /// Guards the first creation of _instance so that concurrent first calls to Instance build
        /// only one view model.
        /// </summary>
        private static readonly object _lockObj = new object();

        /// <summary>
        /// Singleton model
        /// </summary>
        public static ConvertAddVM Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lockObj)
                    {
                        // Checked again inside the lock because another thread may have created
                        // the instance between the outer check and taking the lock.
                        if (_instance == null)
                        {
                            _instance = new ConvertAddVM();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// current page convert function type
        /// </summary>
        public ConvertFunctionType functionType { get; set; }

        /// <summary>
        /// title description text
        /// </summary>
        private string _titleShow = string.Empty;
        public string TitleShow
        {
            get { return _titleShow; }
            set
            {
                _titleShow = value;
                RaisePropertyChanged("TitleShow");
            }
        }



        /// <summary>
        /// Instantiates a new instance of the <see cref="ConvertAddVM"/> class.
        /// </summary>
        private ConvertAddVM()
        {
            // If no language service is registered, nothing is subscribed and TitleShow only
            // changes through LoadPage.
            _languageSer = IoC.Get<ILanguageService>();
            if (_languageSer != null)
            {
                // Removing before adding keeps this handler subscribed at most once on this
                // service.
                _languageSer.LanguageChangedEvent -= LanguageChangedEventHandler;
                _languageSer.LanguageChangedEvent += LanguageChangedEventHandler;
            }
        }

        /// <summary>
        /// change language
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs args)
        {
            // Any value other than HeicToJpg picks the EPUB title.
            TitleShow = Components.LanSer.GetString(functionType == ConvertFunctionType.HeicToJpg ? "text1030_heic2jpg" : "text1030_epub2pdf");
        }

        #region back home button command

        /// <summary>
        /// the back home view command
        /// </summary>
        private RelayCommand _backToHomeCommand;
        public RelayCommand BackToHomeCommand
        {
            get
            {
                // Created on first read and then reused, so bindings always get the same command
                // object.
                return _backToHomeCommand ?? (_backToHomeCommand = new RelayCommand(BackToHome));
            }
        }

        private void BackToHome(object para)
        {
            MainViewModel.Instance.Switch(DevicePageToken.ConvertHomeView);
        }
        #endregion

        #region load

        /// <summary>
        /// the load page view command
        /// </summary>
        private RelayCommand _loadPageCommand;
        public RelayCommand LoadPageCommand
        {
            get
            {
                return _loadPageCommand ?? (_loadPageCommand = new RelayCommand(LoadPage));
            }
        }

        private void LoadPage(object para)
        {
            // Refreshes the title from the current functionType each time the page loads, since
            // the shared instance keeps its last title when the user switches tools.
            TitleShow = Components.LanSer.GetString(functionType == ConvertFunctionType.HeicToJpg ? "text1030_heic2jpg" : "text1030_epub2pdf");
        }
        #endregion

        #region add file button command

        /// <summary>
        /// the add file button command
        /// </summary>
        private RelayCommand _addFileCommand;
        public RelayCommand AddFileCommand
        {
            get
            {
                return _addFileCommand ?? (_addFileCommand = new RelayCommand(OnAddFile));
            }
        }

        private void OnAddFile(object para)
        {
            bool fromAddMoreList = false;
            // Only the exact text ListAddFileButton, compared case-insensitively, marks the call
            // as coming from the list's add-more button; any other parameter, including null,
            // counts as the main add button.
            if (para != null && para is string && ((string)para).Equals("ListAddFileButton", StringComparison.CurrentCultureIgnoreCase))
            {
                fromAddMoreList = true;
            }
            // For HEIC the filter becomes (*.heic)|*.heic, so the dialog lists only files with the
            // current tool's extension.
            var extensStr = functionType == ConvertFunctionType.HeicToJpg ? "*.heic" : "*.epub";
            using (var fileDialog = new OpenFileDialog
            {
                Filter = $"({extensStr})|{extensStr}",
                Title = "",
                Multiselect = true,
                CheckFileExists = true,
                CheckPathExists = true
            })
            {
                // Cancelling the dialog leaves the list and the page unchanged.
                if (fileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                // Taken before adding; comparing the count afterwards is the only test of whether
                // any file was accepted.
                var originalCount = ConvertListVM.Instance.AllFiles.Count;
                var status = 0;
                foreach (var file in fileDialog.FileNames)
                {
                    // status is overwritten on every pass, so only the last selected file's result
                    // reaches the message below: with files returning 2 then 4, the size-zero text
                    // is shown.
                    status = RecognizeAdd(file, fromAddMoreList ? AddFileMethod.AddFromMoreButton : AddFileMethod.AddFromAddButton);
                }

                //  if AllFiles do not change len, it is not add file no anyone, so we should display tip msg;
                if (ConvertListVM.Instance.AllFiles.Count == originalCount)
                {
                    string tips = string.Empty;
                    // 2 and 4 are results of AddToList, 16 is also produced by RecognizeAdd on
                    // UnauthorizedAccessException, and every other value, such as 0, 1 or 32, gets
                    // the generic retry text.
                    if (status == 2)
					{
                        tips = Components.LanSer.GetString(functionType == ConvertFunctionType.HeicToJpg ? "text1030_notheicfile" : "text1030_notepubfile");
                    }
                    else if (status == 4)
					{
                        tips = Components.LanSer.GetString("text1030_filesizezero");
                    }
                    else if (status == 16)
					{
                        tips = Components.LanSer.GetString("text1030_noreadpermission");
                    }
                    else
					{
                        tips = Components.LanSer.GetString("text1030_addfilefailretry");
                    }

                    // If the language lookup yields an empty string, the failure is ignored
                    // without any dialog.
                    if (string.IsNullOrEmpty(tips))
                        return;
                    OkMessageDialogCustom.ShowMessage(tips, Components.LanSer.GetString("text1030_addfilefail"), Components.LanSer.GetString("text1030_ok"), System.Windows.MessageBoxImage.Error, System.Windows.Application.Current.MainWindow);
                    return;
                }

                // Reached only when at least one file was added; the page switch comes before
                // AddFinish on the list view model.
                MainViewModel.Instance.Switch(DevicePageToken.ConvertListView);
                ConvertListVM.Instance.AddFinish();
            }
        }
        #endregion

        #region drag function

        public void DropFiles(string name, string[] files)
        {
            // Same flow as OnAddFile, except that every path is tagged AddFromDragDrop and the
            // name argument is not used.
            var originalCount = ConvertListVM.Instance.AllFiles.Count;
            var status = 0;
            foreach (var file in files)
            {
                status = RecognizeAdd(file, AddFileMethod.AddFromDragDrop);
            }

            //  if AllFiles do not change len, it is not add file no anyone, so we should display tip msg;
            if (ConvertListVM.Instance.AllFiles.Count == originalCount)
            {
                string errorMsg = string.Empty;
                if (status == 2)
                {
                    errorMsg = Components.LanSer.GetString(functionType == ConvertFunctionType.HeicToJpg ? "text1030_notheicfile" : "text1030_notepubfile");
                }
                else if (status == 4)
                {
                    errorMsg = Components.LanSer.GetString("text1030_filesizezero");
                }
                else if (status == 16)
                {
                    errorMsg = Components.LanSer.GetString("text1030_noreadpermission");
                }
                else
                {
                    errorMsg = Components.LanSer.GetString("text1030_addfilefailretry");
                }

                if (string.IsNullOrEmpty(errorMsg))
                    return;
                // The dialog is queued from a worker task onto the UI thread, so DropFiles returns
                // before the message appears instead of blocking inside the drop handling.
                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    Execute.OnUIThread(() =>
                    {
                        OkMessageDialogCustom.ShowMessage(errorMsg, Components.LanSer.GetString("text1030_addfilefail"), Components.LanSer.GetString("text1030_ok"), System.Windows.MessageBoxImage.Hand, System.Windows.Application.Current.MainWindow);
                    });
                });
                return;
            }

            MainViewModel.Instance.Switch(DevicePageToken.ConvertListView);
            ConvertListVM.Instance.AddFinish();
        }

        #endregion

        /// <summary>
        /// check and recognize, 
        /// </summary>
        /// <param name="path"></param>
        /// <param name="afm"></param>
        /// <returns></returns>
        private int RecognizeAdd(string path, AddFileMethod afm)
        {
            int result = 0;
            try
            {
                // A directory path is expanded into its files; any other path goes to AddToList
                // directly.
                if ((File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory)
                {
                    if (Directory.Exists(path))
                    {
                        // Only files directly inside the folder are tried and subfolders are
                        // ignored; an empty folder leaves result at 0.
                        var filePaths = Directory.GetFiles(path, "*", SearchOption.TopDirectoryOnly);
                        foreach (var filePath in filePaths)
                        {
                            // As in the callers, result keeps only the last file's status.
                            result = ConvertListVM.Instance.AddToList(filePath, afm);
                        }
                    }
                }
                else
                {
                    result = ConvertListVM.Instance.AddToList(path, afm);
                }
            }
            catch (FileNotFoundException e)
            {
                Logger.Info("RecognizeAdd exception1: " + path + ", " + e.ToString());
                // A missing file gives 1, which the callers show as the generic retry text.
                result = 1;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Info("RecognizeAdd exception2: " + path + ", " + ex.ToString());
                // 16 matches the callers' no-read-permission message.
                result = 16;
            }
            catch (Exception ex)
            {
                Logger.Info("RecognizeAdd exception3: " + path + ", " + ex.ToString());
                // Any other exception yields 32, which the callers show as the generic retry text;
                // the exception itself is only logged.
                result = 32;
            }
            return result;
        }
    }
}
