/*
 * Holds one music item for the manager list: file details, a deleted flag, and a selection flag
 * that raises change notification, while the other properties are plain auto-properties without
 * notification. It implements IPreview, so items can be handed to the preview window as they are.
 */
using System;
using AppService.Component.Data;
using TS.ControlLibV2.Commands;
using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;

namespace UltData.ViewModels.Manager.Music
{
    public class MusicInfo : NotifyPropertyChangedBase, IPreview
    {
        bool isSelected;
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }

            set
            {
                // Returns early on an unchanged value, so re-assigning the same state raises no
                // PropertyChanged.
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged("IsSelected");

            }
        }

        public String Path { get; set; }
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public string PreviewImage { get; set; }
        public CYSAREX.Preview.Enums.FileType Type { get; set; }
        public string Album { get; set; }
        public string Artist { get; set; }
        public string Ext { get; set; }
        public float Duration { get; set; }
        public bool IsDeleted { get; set; }

    }
}
