using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UltDataLibs.HtmlSerial
{
    /// <summary>
    /// Writes recovered records as one HTML page, a table with one row group per record. Cells
    /// are HTML already (callers put in line breaks and media links) and are written as they are;
    /// a row flagged deleted is shown in red. A search tip, when given, labels a box that hides
    /// the records not holding its text. Each Export* returns 0 when the page was written and -1
    /// when it was not.
    /// </summary>
    public class ExportHtmlWrapper
    {
        /// <summary>
        /// deleted holds one flag per row.
        /// </summary>
        public int ExportMultiColumn(string path, string title, string searchTip, List<string> headers, List<List<string>> rows, List<int> deleted)
        {
            return Export(path, title, searchTip, headers, rows, deleted.ConvertAll(flag => new List<int> { flag }), null, int.MaxValue);
        }

        /// <summary>
        /// A row is the picture's file name in the Image folder beside the page, the name, then
        /// label and value pairs; states holds one flag for the name and one for each pair.
        /// </summary>
        public int ExportContacts(string path, string title, string searchTip, List<List<string>> rows, List<List<int>> states)
        {
            return Export(path, title, searchTip, new List<string>(), rows, states, "Image/", 2);
        }

        /// <summary>
        /// A row is the avatar's file name in the Attachments folder beside the page, the chat's
        /// name and two empty cells, then time, direction, content and service of each message;
        /// states holds one flag for the chat and one for each message.
        /// </summary>
        public int ExportMessages(string path, string title, string searchTip, List<List<string>> rows, List<List<int>> states)
        {
            return Export(path, title, searchTip, new List<string>(), rows, states, "Attachments/", 4);
        }

        /// <summary>
        /// Each record's cells are cut into table rows of width cells, each with its own flag in
        /// states. With a picture folder, the record's first cell names its picture there.
        /// </summary>
        private static int Export(string path, string title, string searchTip, List<string> headers, List<List<string>> rows, List<List<int>> states, string pictureFolder, int width)
        {
            try
            {
                title = WebUtility.HtmlEncode(title);
                StringBuilder html = new StringBuilder("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + title
                    + "</title><style>table{border-collapse:collapse}td,th{border:1px solid #ccc;padding:4px}.deleted{color:#c00}</style></head><body><h1>"
                    + title + "</h1>");
                if (!string.IsNullOrEmpty(searchTip))
                {
                    html.Append("<input placeholder=\"" + WebUtility.HtmlEncode(searchTip)
                        + "\" oninput=\"for(var b of document.querySelectorAll('tbody'))b.hidden=b.textContent.indexOf(this.value)<0\">");
                }
                html.Append("<table><thead><tr>");
                foreach (string header in headers)
                {
                    html.Append("<th>" + header + "</th>");
                }
                html.Append("</tr></thead>");
                for (int i = 0; i < rows.Count; i++)
                {
                    html.Append("<tbody>");
                    for (int k = 0; k * width < rows[i].Count; k++)
                    {
                        html.Append(states[i][k] != 0 ? "<tr class=\"deleted\">" : "<tr>");
                        for (int j = k * width; j < rows[i].Count && j - k * width < width; j++)
                        {
                            string cell = j == 0 && pictureFolder != null ? "<img src=\"" + pictureFolder + rows[i][j] + "\" width=\"48\"/>" : rows[i][j];
                            html.Append("<td>" + cell + "</td>");
                        }
                        html.Append("</tr>");
                    }
                    html.Append("</tbody>");
                }
                html.Append("</table></body></html>");
                File.WriteAllText(path, html.ToString(), Encoding.UTF8);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
