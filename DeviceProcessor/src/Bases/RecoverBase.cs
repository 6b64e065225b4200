using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using DeviceProcessor.Enums.Interlayers;
using DeviceProcessor.Models.Infos.Interlayers;
using DeviceProcessor.Utils;

namespace DeviceProcessor.Bases
{
    /// <summary>
    /// Recovers chats to the computer: writes every session of <see cref="ChatDatas"/> into one
    /// HTML page at <see cref="ChatFileName"/>, each message with its time, sender and text, and
    /// its media copied into the "media" folder of <see cref="ChatPath"/> and shown or linked.
    /// </summary>
    public class RecoverBase
    {
        private readonly List<string> _recovered = new List<string>();

        public string ChatFileName { get; set; }

        public string ChatPath { get; set; }

        public string HtmlTitle { get; set; }

        public List<AnalysisChatInfo> ChatDatas { get; set; }

        /// <summary>Raised when the page is written.</summary>
        public event Action<object> RecoverEndEvent;

        /// <summary>Raised instead when the page could not be written.</summary>
        public event Action<object, Exception> RecoverErrorEvent;

        /// <summary>The ids of the sessions written to the page.</summary>
        public List<string> GetRecoverDataResult() => _recovered;

        /// <summary>
        /// Writes the page, and returns once one of the two events has been raised.
        /// </summary>
        public void StartRecover(object state = null)
        {
            try
            {
                _recovered.Clear();
                string pageFolder = Path.GetDirectoryName(Path.GetFullPath(ChatFileName));
                Directory.CreateDirectory(pageFolder);
                var html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>")
                    .Append(Encode(HtmlTitle)).Append("</title></head><body><h1>").Append(Encode(HtmlTitle)).Append("</h1>");
                foreach (var session in ChatDatas.SelectMany(x => x.Sessions))
                {
                    html.Append("<h2>").Append(Encode(session.Title)).Append("</h2>");
                    foreach (var message in session.Messages)
                    {
                        html.Append(message.SendState == SendState.Deleted ? "<p class=\"deleted\">" : "<p>")
                            .Append(message.SendTime.ToString("yyyy-MM-dd HH:mm:ss")).Append(' ')
                            .Append(Encode(message.SendName)).Append(": ");
                        string link = CopyMedia(message.MediaBackup, pageFolder);
                        if (link == null)
                        {
                            html.Append(Encode(message.Content));
                        }
                        else if (message.ContentType == ChatContentType.Image || message.ContentType == ChatContentType.Sting || message.ContentType == ChatContentType.Emjo)
                        {
                            html.Append("<img src=\"").Append(link).Append("\">");
                        }
                        else
                        {
                            html.Append("<a href=\"").Append(link).Append("\">").Append(Encode(message.MediaName ?? Path.GetFileName(message.MediaBackup))).Append("</a>");
                        }
                        html.Append("</p>");
                    }
                    _recovered.Add(session.Id);
                }
                File.WriteAllText(ChatFileName, html.Append("</body></html>").ToString());
            }
            catch (Exception ex)
            {
                RecoverErrorEvent?.Invoke(this, ex);
                return;
            }
            RecoverEndEvent?.Invoke(this);
        }

        private static string Encode(string text) => WebUtility.HtmlEncode(text ?? string.Empty);

        /// <summary>
        /// Copies a message's media file into the media folder; the page's link to the copy, or
        /// null when the message has no file.
        /// </summary>
        private string CopyMedia(string path, string pageFolder)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            string target = Path.GetFullPath(Path.Combine(ChatPath, "media", Path.GetFileName(path)));
            if (!string.Equals(Path.GetFullPath(path), target, StringComparison.OrdinalIgnoreCase))
            {
                FileUtil.Copy(path, target, true);
            }
            return new Uri(pageFolder + Path.DirectorySeparatorChar).MakeRelativeUri(new Uri(target)).ToString();
        }
    }
}
