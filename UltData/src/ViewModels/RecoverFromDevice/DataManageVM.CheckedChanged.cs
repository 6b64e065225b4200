/*
 * Sets a checked state on attachment groups and their filtered child items, and exposes relay
 * commands that change view flags or select all types. Each command is created on its first read
 * and cached in its backing field, so every binding gets the same instance.
 */
using System.Windows;
using System.Linq;
using TS.MvvmLight.Command;
using AppService.VVM;
using log4net;
using System.Collections.Generic;
using UltData.ViewModels.Manager.Attachments;

namespace UltData.ViewModels.RecoverFromDevice
{
    public partial class DataManageVM : ViewModelBase
    {

        /// <summary>
        /// Sets IsChecked on each group, then sets IsSelected on each child in ItemsFilter that is
        /// a photo, video, audio, document or other-document model; children of other types keep
        /// their state.
        /// </summary>
        private void CheckedChanged(List<AttachmentsModelVM> items, bool isChecked)
        {
            // The loops iterate over ToList copies, so they are not tied to the live collections
            // if those change while the setters run.
            foreach (var i in items.ToList())
            {
                i.IsChecked = isChecked;
                foreach (var c in i.ItemsFilter.ToList())
                {
                    if (c is AttachPhotoModel)
                    {
                        ((AttachPhotoModel)c).IsSelected = isChecked;
                    }
                    else if (c is AttachVideoModel)
                    {
                        ((AttachVideoModel)c).IsSelected = isChecked;
                    }
                    else if (c is AttachAudioModel)
                    {
                        ((AttachAudioModel)c).IsSelected = isChecked;
                    }
                    else if (c is AttachDocumentModel)
                    {
                        ((AttachDocumentModel)c).IsSelected = isChecked;
                    }
                    else if (c is AttachOtherDocModel)
                    {
                        ((AttachOtherDocModel)c).IsSelected = isChecked;
                    }
                }
            }
        }

        #region Command
        public RelayCommand CloseDataRevCommand
        {
            get
            {
                if (_closeDataRevCommand == null)
                {
                    // Built only once; later reads return the cached command.
                    _closeDataRevCommand = new RelayCommand(this.CloseDataRevTip);
                }
                return _closeDataRevCommand;
            }
        }
        void CloseDataRevTip(object para)
        {
            this.IsShowDataRevTip = false;
        }

        public RelayCommand ShowiCloudListCmd
        {
            get
            {
                if (_showiCloudListCmd == null)
                {
                    _showiCloudListCmd = new RelayCommand(ShowiCloudList);
                }
                return _showiCloudListCmd;
            }
        }
        void ShowiCloudList(object obj)
        {
            IsShowiCloudList = true;
        }


        public RelayCommand SelectAllTypeCommand
        {
            get
            {
                if (_selectAllTypeCommand == null)
                {
                    // The can-execute check always returns true, so this command is always
                    // enabled.
                    _selectAllTypeCommand = new RelayCommand(this.SelectAllType, obj => true);
                }
                return _selectAllTypeCommand;
            }
        }


        #endregion
    }
}
