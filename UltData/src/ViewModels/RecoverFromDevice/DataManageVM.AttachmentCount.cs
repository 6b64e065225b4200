/*
 * Counts the attachments selected for recovery and totals the disk space their backup copies need.
 * GetAttachmentCount walks every attachment group whose check state is not false and matches each
 * item against five attachment model types. For each selected item, it reports the item to the
 * shared DataRecoverVM instance, increments the returned count and adds the size of its backup
 * file to the caller's running total. The total is passed by ref, so the caller sets its starting
 * value and sees it grow.
 */
using AppService.VVM;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UltData.ViewModels.Manager.Attachments;

namespace UltData.ViewModels.RecoverFromDevice
{
    /// <summary>
    /// 展示恢复数据的VM
    /// </summary>
    public partial class DataManageVM : ViewModelBase
    {
        #region 施工队
        /// <summary>
        /// 获取需要额外恢复的路径的个数
        /// </summary>
        private int GetAttachmentCount(ref long lSpaceNeed, List<UltData.ViewModels.Manager.Attachments.AttachmentsModelVM> items)
        {
            // Every selected attachment is counted, including ones with no backup file on disk, so
            // the result can exceed the number of files measured into lSpaceNeed.
            int nCount = 0;
            // Only groups whose IsChecked is false are skipped. Whether an item is included is
            // then decided for each item by IsSelected below.
            foreach (var item in items.Where(n => n.IsChecked != false))
            {
                foreach (var attach in item.Items)
                {
                    // Items of any type other than these five are neither counted, reported nor
                    // measured. Each branch runs the same three steps for its own type.
                    if (attach is UltData.ViewModels.Manager.Attachments.AttachAudioModel)
                    {
                        if (((UltData.ViewModels.Manager.Attachments.AttachAudioModel)attach).IsSelected)
                        {
                            // The file is reported with its SortSize before the backup path is
                            // checked, so it is registered even when no backup file exists.
                            DataRecoverVM.Instance.AddFileCount(1, ((UltData.ViewModels.Manager.Attachments.AttachAudioModel)attach).SortSize);
                            nCount++;
                            // When Data is null the path is null, and File.Exists returns false.
                            // Missing data or a missing file therefore adds nothing to the space
                            // total and does not throw.
                            if (System.IO.File.Exists(((UltData.ViewModels.Manager.Attachments.AttachAudioModel)attach).Data?.backup_path))
                            {
                                FileInfo fi = new FileInfo(((UltData.ViewModels.Manager.Attachments.AttachAudioModel)attach).Data?.backup_path);
                                // The backup file's length is added once to the caller's total.
                                // For example, two selected photos, one with a 1,000-byte backup
                                // file and one without, return 2 and raise lSpaceNeed by 1,000.
                                lSpaceNeed = lSpaceNeed += fi.Length;
                            }
                        }
                    }
                    else if (attach is UltData.ViewModels.Manager.Attachments.AttachDocumentModel)
                    {
                        // Documents go through the same count, report and measure steps as audio.
                        if (((UltData.ViewModels.Manager.Attachments.AttachDocumentModel)attach).IsSelected)
                        {
                            DataRecoverVM.Instance.AddFileCount(1, ((UltData.ViewModels.Manager.Attachments.AttachDocumentModel)attach).SortSize);
                            nCount++;
                            if (System.IO.File.Exists(((UltData.ViewModels.Manager.Attachments.AttachDocumentModel)attach).Data?.backup_path))
                            {
                                FileInfo fi = new FileInfo(((UltData.ViewModels.Manager.Attachments.AttachDocumentModel)attach).Data?.backup_path);
                                lSpaceNeed = lSpaceNeed += fi.Length;
                            }
                        }
                    }
                    else if (attach is UltData.ViewModels.Manager.Attachments.AttachPhotoModel)
                    {
                        if (((UltData.ViewModels.Manager.Attachments.AttachPhotoModel)attach).IsSelected)
                        {
                            DataRecoverVM.Instance.AddFileCount(1, ((UltData.ViewModels.Manager.Attachments.AttachPhotoModel)attach).SortSize);
                            nCount++;
                            if (System.IO.File.Exists(((UltData.ViewModels.Manager.Attachments.AttachPhotoModel)attach).Data?.backup_path))
                            {
                                FileInfo fi = new FileInfo(((UltData.ViewModels.Manager.Attachments.AttachPhotoModel)attach).Data?.backup_path);
                                lSpaceNeed = lSpaceNeed += fi.Length;
                            }
                        }
                    }
                    else if (attach is UltData.ViewModels.Manager.Attachments.AttachVideoModel)
                    {
                        if (((UltData.ViewModels.Manager.Attachments.AttachVideoModel)attach).IsSelected)
                        {
                            DataRecoverVM.Instance.AddFileCount(1, ((UltData.ViewModels.Manager.Attachments.AttachVideoModel)attach).SortSize);
                            nCount++;
                            if (System.IO.File.Exists(((UltData.ViewModels.Manager.Attachments.AttachVideoModel)attach).Data?.backup_path))
                            {
                                FileInfo fi = new FileInfo(((UltData.ViewModels.Manager.Attachments.AttachVideoModel)attach).Data?.backup_path);
                                lSpaceNeed = lSpaceNeed += fi.Length;
                            }
                        }
                    }
                    else if (attach is UltData.ViewModels.Manager.Attachments.AttachOtherDocModel)
                    {
                        if (((UltData.ViewModels.Manager.Attachments.AttachOtherDocModel)attach).IsSelected)
                        {
                            DataRecoverVM.Instance.AddFileCount(1, ((UltData.ViewModels.Manager.Attachments.AttachOtherDocModel)attach).SortSize);
                            nCount++;
                            if (System.IO.File.Exists(((UltData.ViewModels.Manager.Attachments.AttachOtherDocModel)attach).Data?.backup_path))
                            {
                                FileInfo fi = new FileInfo(((UltData.ViewModels.Manager.Attachments.AttachOtherDocModel)attach).Data?.backup_path);
                                lSpaceNeed = lSpaceNeed += fi.Length;
                            }
                        }
                    }
                }
            }
            // The count covers only this call's items. lSpaceNeed is not reset here, so a caller
            // passing several lists in turn gets a combined total.
            return nCount;
        }
        #endregion
    }
}
