/*
 * Holds one video entry as a bindable item that the preview window can take through IPreview. Only
 * IsSelected raises a change notification; the other auto-properties raise nothing when assigned,
 * so a bound view will not see later edits to them.
 */
using AppService.Component.Data;
using System;
using CYSAREX.Preview.Enums;
using CYSAREX.Preview.Interfaces;

namespace UltData.ViewModels.Manager.Videos
{
    public class VideoInfo : NotifyPropertyChangedBase, IPreview
    {
        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Skips the notification when the value is unchanged.
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public string Path { get; set; }
        public string FileName { get; set; }
        public long FileSize { get; set; }
        public string PreviewImage { get; set; }
        public FileType Type { get; set; }
        public float Duration { get; set; }
        public bool IsDeleted { get; set; }
    }
}
