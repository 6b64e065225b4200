/*
 * Decides whether a message or note attachment is a HEIC image and, if so, gives back the path of
 * a JPG copy in a "temp" folder under the save path. Attachments that are not HEIC return the
 * original path unchanged. The conversion is only queued on the UI dispatcher with BeginInvoke, so
 * the returned JPG path may not exist yet when the method returns. The JPG name comes from the
 * original file's base name, so two sources with the same base name share one JPG and the later
 * one reuses the first.
 */
using AppService.Core;
using System;
using System.IO;
using UltData.Enum;
using UltData.Manager;
using UltData.ViewModels.Manager.Message;
using UltData.ViewModels.Manager.Note;
using UltDataLibs.DataAnalysis;

namespace UltData.Helper
{
    public class HeicHelper
    {
        public static string JudgeHeic_SMS(MessageModel model, string originFile, int heicQuality)
        {
            bool isHeic = false;
            // Message data that is not a media item never counts as HEIC.
            if (model.Data is StructSMSItemMedia media)
            {
                //文件名取自transfer_name、filename
                string name = string.IsNullOrWhiteSpace(media.transfer_name) ? media.filename : media.transfer_name;
                if (!string.IsNullOrWhiteSpace(name))
                {
                    if (name.ToLower().EndsWith(".heic"))
                    {
                        isHeic = true;
                    }
                }
                else if (!string.IsNullOrWhiteSpace(media.mime_type) && media.mime_type.ToLower().Equals("image/heic"))
                {
                    isHeic = true;
                }
            }

            if (!isHeic)
            {
                return originFile;
            }

            string tempPath = Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "temp");
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            string strAfterConvert = Path.Combine(tempPath, Path.GetFileNameWithoutExtension(originFile) + ".jpg");
            // An existing JPG is reused as is and not converted again, whatever heicQuality is.
            if (!File.Exists(strAfterConvert))
            {
                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Singleton<DeviceManager>.GetInstance().ConverterHeicPhoto(originFile, strAfterConvert, heicQuality); ;
                }));
            }
            return strAfterConvert;
        }

        public static string JudgeHeic_Note(NoteItemModel model, string originFile, int heicQuality)
        {
            bool isHeic = false;
            string name = model.AttachName;
            // Notes are recognised by the attachment name's extension only; there is no MIME
            // fallback.
            if (!string.IsNullOrWhiteSpace(name) && name.ToLower().EndsWith(".heic"))
            {
                isHeic = true;
            }

            if(!isHeic)
            {
                return originFile;
            }

            string tempPath = Path.Combine(DiskSpaceHelper.GetUltdataSavePath(), "temp");
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            string strAfterConvert = Path.Combine(tempPath, Path.GetFileNameWithoutExtension(originFile) + ".jpg");
            if (!File.Exists(strAfterConvert))
            {
                App.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Singleton<DeviceManager>.GetInstance().ConverterHeicPhoto(originFile, strAfterConvert, heicQuality); ;
                }));
            }
            return strAfterConvert;
        }
    }
}
