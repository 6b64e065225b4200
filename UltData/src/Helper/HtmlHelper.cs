/*
 * Exports contact data to three formats: styled HTML tables, one CSV file of contact fields, and
 * one vCard 3.0 file per contact. All output is assembled in a single static StringBuilder. The
 * private Add* helpers append fragments to it, and each public method clears it on entry and again
 * in its finally block before writing the text to disk. Because the builder is shared, two exports
 * running at the same time would append into the same text, so callers need to run them one at a
 * time. Every public method returns 0 on success and -1 when any exception is thrown inside it,
 * including file I/O failures.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using UltData.Model.iCloud;

namespace UltData.Helper
{
    /// <summary>
    /// Static helper whose only state is _htmlStr. The private Add* methods must be called in
    /// document order, because each one only appends its fragment and none checks what came before
    /// it.
    /// </summary>
    public static class HtmlHelper
    {
        /// <summary>
        /// Shared output buffer for every format. It holds one document at a time, or one card at a
        /// time for VCF, and is emptied before and after each public export.
        /// </summary>
        private static StringBuilder _htmlStr = new StringBuilder();
        /// <summary>
        /// Opens the document and must come first. AddEndText later closes the html element it
        /// starts.
        /// </summary>
        private static void AddBeginText()
        {
            _htmlStr.AppendLine("<!DOCTYPE html>");
            _htmlStr.AppendLine("<html>");
        }

        /// <summary>
        /// Closes both body and html, so it relies on AddBodyTitle having already emitted the
        /// opening body tag.
        /// </summary>
        private static void AddEndText()
        {
            _htmlStr.AppendLine("</body>");
            _htmlStr.Append("</html>");
        }
        /// <summary>
        /// Writes the head with a UTF-8 meta tag and the HTML-encoded title. When isContact is true
        /// it uses AddStyleTextEx, whose table rule fixes a centered 570px width for the
        /// per-contact tables; otherwise it uses AddStyleText's plain rules.
        /// </summary>
        private static void AddHeadText(string strTitle,bool isContact)
        {
            _htmlStr.AppendLine("<head>");
            _htmlStr.AppendLine("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\"/>");
            _htmlStr.AppendLine("<title>" + WebUtility.HtmlEncode(strTitle) + "</title>");
            if (isContact)
                AddStyleTextEx();
            else
                AddStyleText();
            _htmlStr.AppendLine("</head>");
        }
        /// <summary>
        /// Base stylesheet for the single-table export. It sets the font, a grey cell background
        /// and the red class that AddTD applies to flagged cells.
        /// </summary>
        private static void AddStyleText()
        {
            _htmlStr.AppendLine("<style>");
            _htmlStr.AppendLine("body{ font-family:Arial, Helvetica, sans-serif;}");
            _htmlStr.AppendLine("td{padding:10px; background-color:#f7f7f7;}");
            _htmlStr.AppendLine("\t.red{ color: red;}");
            _htmlStr.AppendLine("</style>");
        }

        /// <summary>
        /// Same rules as AddStyleText, plus a fixed table layout and a 30px header font for the
        /// per-contact tables.
        /// </summary>
        private static void AddStyleTextEx()
        {
            _htmlStr.AppendLine("<style>");
            _htmlStr.AppendLine("body{ font-family:Arial, Helvetica, sans-serif;}");
            _htmlStr.AppendLine("table{font-family:Arial;font-size:14px;color:#4D4D4D; margin:30px auto; display:block; width:570px;}");
            _htmlStr.AppendLine("td{padding:10px; background-color:#f7f7f7;}th{ font-size:30px;}");
            _htmlStr.AppendLine("\t.red{ color: red;}");
            _htmlStr.AppendLine("</style>");
        }
        /// <summary>
        /// Starts the body and writes the title and subtitle as centered paragraphs. Both are
        /// HTML-encoded, so characters such as &lt; or &amp; in names appear literally instead of
        /// being read as markup.
        /// </summary>
        private static void AddBodyTitle(string strTitle,string strSubTitle)
        {
            _htmlStr.AppendLine("<body>");
            _htmlStr.AppendLine("<p align=\"center\" style=\"word-break:break-all;word-wrap:break-word\"><font style=\"font-size:40px;font-family:Arial;color:#4D4D4D;\">" + WebUtility.HtmlEncode(strTitle) + "</font></p>");
            _htmlStr.AppendLine("<p align=\"center\" style=\"word-break:break-all;word-wrap:break-word\"><font style=\"font-size:20px;font-family:Arial;color:#4D4D4D;\">" + WebUtility.HtmlEncode(strSubTitle) + "</font></p>");
        }
        /// <summary>
        /// Opens the single wide table and writes one 140-wide header cell per column title. The
        /// table stays open for AddData rows until AddEndTable closes it.
        /// </summary>
        private static void AddBeginTable(List<string> titles)
        {
            _htmlStr.AppendLine("<table align=\"center\" border=\"0\" cellspacing=\"4\" cellpadding=\"0\" style=\" font-family:Arial;word-break:break-all;word-wrap:break-word;font-size:14px;color:#4D4D4D;\">");
            _htmlStr.AppendLine("<tr bgcolor=\"#e5e5e5\">");
            for (int i = 0; i < titles.Count; i++)
            {
                _htmlStr.AppendLine("<th width=\"140\"  style=\"padding:10px;\">" + WebUtility.HtmlEncode(titles[i]) + "</th>");
            }
            _htmlStr.AppendLine("</tr>");
        }

        /// <summary>
        /// Overload used once per contact. It opens a table whose header row shows a 160-pixel
        /// image beside the name. The src is relative, so the browser looks for the image in an
        /// Image folder next to the saved HTML file.
        /// </summary>
        private static void AddBeginTable(string imagePath,string strName)
        {
            _htmlStr.AppendLine("<table  border=\"0\" cellspacing=\"4\" cellpadding=\"0\">");
            _htmlStr.AppendLine("<tr bgcolor=\"#e5e5e5\">");
            _htmlStr.AppendLine("<th width=\"160\" height=\"100\"><img src=\"Image/" + WebUtility.HtmlEncode(imagePath) + "\" width=\"160\" height=\"160\" align=\"middle\"></th>\n");
            _htmlStr.AppendLine("<th width=\"400\" >" + WebUtility.HtmlEncode(strName) + "</th>\n");
            _htmlStr.AppendLine("</tr>");
        }
        private static void AddEndTable()
        {
            _htmlStr.AppendLine("</table>");
        }
        /// <summary>
        /// Writes one table row with one cell per string. The count is not compared with the header
        /// count, so a shorter list produces a shorter row.
        /// </summary>
        private static void AddData(List<string> datas,bool bDelete)
        {
            _htmlStr.AppendLine("<tr>");
            for (int i = 0; i < datas.Count; i++)
            {
                AddTD(datas[i], bDelete);
            }
            _htmlStr.AppendLine("</tr>");
        }

        /// <summary>
        /// Writes a two-cell row, used for the label/value pairs listed under a contact's header.
        /// </summary>
        private static void AddData(Tuple<string,string> data, bool bDelete)
        {
            _htmlStr.AppendLine("<tr>");
            AddTD(data.Item1, bDelete);
            AddTD(data.Item2, bDelete);
            _htmlStr.AppendLine("</tr>");
        }
        /// <summary>
        /// Encodes the text and, when bDelete is true, wraps it in the red span. Every caller in
        /// this class passes false, so exported cells are plain. A null string ends up as an empty
        /// cell because concatenation treats null as empty.
        /// </summary>
        private static void AddTD(string str,bool bDelete)
        {
            _htmlStr.AppendLine((bDelete ? "<td><span class=\"red\">":"<td>" )+ WebUtility.HtmlEncode(str) + (bDelete ? "</span></td>":"</td>"));
        }

        /// <summary>
        /// Builds one table per entry of titles. Item1 is an image path, reduced by
        /// PathHelper.GetFileName to the name placed under Image/, and Item2 is the heading. Each
        /// table is filled with the pair rows from datas at the same index. datas needs at least
        /// titles.Count lists; otherwise indexing throws, the exception is caught and -1 is
        /// returned. Example: titles for 3 contacts and 3 lists in datas give three tables in that
        /// order.
        /// </summary>
        public static  int Save(string filePath, string strTitle, string strSubTitle, List<Tuple<string,string>> titles, List<List<Tuple<string, string>>> datas)
        {
            try
            {
                // Clearing first guarantees the document starts with the doctype even if the
                // buffer was not empty.
                _htmlStr.Clear();
                AddBeginText();
                AddHeadText(strTitle, true);
                AddBodyTitle(strTitle, strSubTitle);
                for (int i = 0; i < titles.Count; i++)
                {
                    AddBeginTable(PathHelper.GetFileName(titles[i].Item1), titles[i].Item2);
                    foreach (Tuple<string,string> data in datas[i])
                    {
                        AddData(data, false);
                    }
                    AddEndTable();
                }
                AddEndText();
                // Encoding.UTF8 makes File.WriteAllText write a byte order mark before the text,
                // which agrees with the UTF-8 charset declared in the head.
                File.WriteAllText(filePath, _htmlStr.ToString(), Encoding.UTF8);
                return 0;
            }
            catch (Exception ex)
            {

            }
            finally
            {
                // Runs after both success and failure, so the shared buffer does not keep the
                // document once the method returns.
                _htmlStr.Clear();
            }
            // Reached only when the catch block has handled an exception; the success path returns
            // 0 inside the try.
            return -1;
        }

        /// <summary>
        /// Single-table variant: titles become the header row, each inner list of datas becomes one
        /// body row, and the plain stylesheet is used.
        /// </summary>
        public static int Save(string filePath, string strTitle, string strSubTitle, List<string> titles, List<List<string>> datas)
        {
            try
            {
                _htmlStr.Clear();
                AddBeginText();
                AddHeadText(strTitle,false);
                AddBodyTitle(strTitle, strSubTitle);
                AddBeginTable(titles);
                foreach (List<string> data in datas)
                {
                    AddData(data, false);
                }
                AddEndTable();
                AddEndText();
                File.WriteAllText(filePath, _htmlStr.ToString(), Encoding.UTF8);
                return 0;
            }
            catch (Exception ex)
            {

            }
            finally
            {
                _htmlStr.Clear();
            }
            return -1;
        }
        /// <summary>
        /// Writes contacts as a comma-separated file with one header row. attrMaxLengths gives how
        /// many column groups to create for phones, emails, websites, addresses, events, relations
        /// and IMs, in that order, so it needs seven entries. Each count must cover the longest
        /// list of that kind in any contact. The IM count must also cover IMs plus profiles,
        /// because assigning to a column name that was never created throws, which makes the method
        /// return -1.
        /// </summary>
        public static int SaveToCSV(string filePath, List<string> titles, int[] attrMaxLengths, List<ContactBase> contactInfos)
        {
            try
            {
                _htmlStr.Clear();
                // The DataTable serves as a grid keyed by column name, so the per-contact loops
                // can address cells such as "Phone 2 - Value" without computing positions. It is
                // serialized by hand further down.
                System.Data.DataTable dt = new System.Data.DataTable();
                // Fixed columns 0 through 13. The row fill below sets them by index, so reordering
                // or inserting columns here shifts every positional assignment.
                dt.Columns.Add("Name");
                dt.Columns.Add("Given Name");
                dt.Columns.Add("Additional Name");
                dt.Columns.Add("Family Name");
                dt.Columns.Add("Given Name Yomi");
                dt.Columns.Add("Additional Name Yomi");
                dt.Columns.Add("Family Name Yomi");
                dt.Columns.Add("Name Prefix");
                dt.Columns.Add("Name Suffix");
                dt.Columns.Add("Nickname");
                dt.Columns.Add("Group Membership");

                dt.Columns.Add("Organization 1 - Name");
                dt.Columns.Add("Organization 1 - Title");
                dt.Columns.Add("Organization 1 - Department");

                // Each repeated group adds its columns in blocks per index. Example:
                // attrMaxLengths[0] = 2 adds Phone 1 - Type, Phone 1 - Value, Phone 2 - Type,
                // Phone 2 - Value.
                for (int i = 0; i < attrMaxLengths[0]; i++)
                {
                    dt.Columns.Add($"Phone {i + 1} - Type");
                    dt.Columns.Add($"Phone {i + 1} - Value");
                }
                for (int i = 0; i < attrMaxLengths[1]; i++)
                {
                    dt.Columns.Add($"E-mail {i + 1} - Type");
                    dt.Columns.Add($"E-mail {i + 1} - Value");
                }
                for (int i = 0; i < attrMaxLengths[2]; i++)
                {
                    dt.Columns.Add($"Website {i + 1} - Type");
                    dt.Columns.Add($"Website {i + 1} - Value");
                }
                for (int i = 0; i < attrMaxLengths[3]; i++)
                {
                    dt.Columns.Add($"Address {i + 1} - Type");
                    dt.Columns.Add($"Address {i + 1} - Street");
                    dt.Columns.Add($"Address {i + 1} - City");
                    dt.Columns.Add($"Address {i + 1} - Region");
                    dt.Columns.Add($"Address {i + 1} - Postal Code");
                    dt.Columns.Add($"Address {i + 1} - Country");
                }

                // Birthday sits between the address and event groups, so its position depends on
                // the counts and it is always addressed by name.
                dt.Columns.Add("Birthday");

                for (int i = 0; i < attrMaxLengths[4]; i++)
                {
                    dt.Columns.Add($"Event {i + 1} - Type");
                    dt.Columns.Add($"Event {i + 1} - Value");
                }

                for (int i = 0; i < attrMaxLengths[5]; i++)
                {
                    dt.Columns.Add($"Relation {i + 1} - Type");
                    dt.Columns.Add($"Relation {i + 1} - Value");
                }

                for (int i = 0; i < attrMaxLengths[6]; i++)
                {
                    dt.Columns.Add($"IM {i + 1} - Type");
                    // The column is named "Lable" here and in the row fill below. The two
                    // spellings must stay identical, because cells are looked up by exact name.
                    dt.Columns.Add($"IM {i + 1} - Lable");
                    dt.Columns.Add($"IM {i + 1} - Value");
                }
                dt.Columns.Add("Notes");

                // Loops over titles, which supply the Name column, and reads the contact at the
                // same index, so contactInfos needs at least titles.Count entries.
                for (int i = 0; i < titles.Count; i++)
                {
                    var item = contactInfos[i];
                    var row = dt.NewRow();
                    // The row is added to the table before its cells are set. Values assigned
                    // afterwards still appear in the output, because the row object itself is in
                    // the table.
                    dt.Rows.Add(row);
                    row[0] = WriteCellToCSV(titles[i]);
                    row[1] = WriteCellToCSV(item.FirstName);
                    row[2] = WriteCellToCSV(item.MiddleName);
                    row[3] = WriteCellToCSV(item.LastName);
                    row[4] = WriteCellToCSV(item.PhoneticFirstName);
                    // Additional Name Yomi is left empty for every contact. The other cells pass
                    // through WriteCellToCSV, which returns an empty string for null values.
                    row[5] = string.Empty;
                    row[6] = WriteCellToCSV(item.PhoneticLastName);
                    row[7] = WriteCellToCSV(item.Prefix);
                    row[8] = WriteCellToCSV(item.Suffix);
                    row[9] = WriteCellToCSV(item.NickName);
                    // Group Membership gets the same constant value for every contact.
                    row[10] = "* My Contacts";
                    row[11] = WriteCellToCSV(item.CompanyName);
                    row[12] = WriteCellToCSV(item.JobTitle);
                    row[13] = WriteCellToCSV(item.Department);

                    if (item.Phones != null)
                    {
                        for (int j = 0; j < item.Phones.Count; j++)
                        {
                            // Labels are lowercased. A null label stays null through ?. and
                            // becomes an empty cell.
                            row[$"Phone {j + 1} - Type"] = WriteCellToCSV(item.Phones[j].Label?.ToLowerInvariant());
                            row[$"Phone {j + 1} - Value"] = WriteCellToCSV(item.Phones[j].Field);
                        }
                    }
                    if (item.EmailAddresses != null)
                    {
                        for (int j = 0; j < item.EmailAddresses.Count; j++)
                        {
                            row[$"E-mail {j + 1} - Type"] = WriteCellToCSV(item.EmailAddresses[j].Label?.ToLowerInvariant());
                            row[$"E-mail {j + 1} - Value"] = WriteCellToCSV(item.EmailAddresses[j].Field);
                        }
                    }
                    if (item.Urls != null)
                    {
                        for (int j = 0; j < item.Urls.Count; j++)
                        {
                            row[$"Website {j + 1} - Type"] = WriteCellToCSV(item.Urls[j].Label?.ToLowerInvariant());
                            row[$"Website {j + 1} - Value"] = WriteCellToCSV(item.Urls[j].Field);
                        }
                    }
                    if (item.StreetAddresses != null)
                    {
                        for (int j = 0; j < item.StreetAddresses.Count; j++)
                        {
                            row[$"Address {j + 1} - Type"] = WriteCellToCSV(item.StreetAddresses[j].Label?.ToLowerInvariant());
                            // Only the first StreetItem of each address is exported. A null or
                            // empty field list leaves all the address cells blank except Type.
                            if (item.StreetAddresses[j].Field != null && item.StreetAddresses[j].Field.Count > 0 && item.StreetAddresses[j].Field[0] != null)
                            {
                                StreetItem stmodel = item.StreetAddresses[j].Field[0];
                                row[$"Address {j + 1} - Street"] = WriteCellToCSV(stmodel.Street);
                                row[$"Address {j + 1} - City"] = WriteCellToCSV(stmodel.City);
                                row[$"Address {j + 1} - Region"] = WriteCellToCSV(stmodel.State);
                                row[$"Address {j + 1} - Postal Code"] = WriteCellToCSV(stmodel.PostalCode);
                                row[$"Address {j + 1} - Country"] = WriteCellToCSV(stmodel.Country);
                            }
                        }
                    }

                    // Birthday accepts two shapes: at least 10 characters whose first ten are four
                    // digits, dash, two digits, dash, two digits; or exactly 5 characters of the
                    // form two digits, dash, two digits. Example: 1990-05-17T00:00:00 gives
                    // 1990-05-17, 05-17 stays 05-17, and a 7-character value is dropped. Each
                    // substring is exactly as long as its pattern, so IsMatch passes only when the
                    // whole substring fits.
                    if (!string.IsNullOrEmpty(item.Birthday))
                    {
                        if (item.Birthday.Length >= 10)
                        {
                            string str = item.Birthday.Substring(0, 10);
                            if (Regex.IsMatch(str, @"[0-9]{4}-[0-9]{2}-[0-9]{2}"))
                            {
                                row["Birthday"] = WriteCellToCSV(str);
                            }
                        }
                        else if (item.Birthday.Length== 5)
                        {
                            string str = item.Birthday.Substring(0, 5);
                            if (Regex.IsMatch(str, @"[0-9]{2}-[0-9]{2}"))
                            {
                                row["Birthday"] = WriteCellToCSV(str);
                            }
                        }
                    }

                    if (item.Dates != null)
                    {
                        for (int j = 0; j < item.Dates.Count; j++)
                        {
                            row[$"Event {j + 1} - Type"] = WriteCellToCSV(item.Dates[j].Label?.ToLowerInvariant());
                            if (!string.IsNullOrEmpty(item.Dates[j].Field))
                            {
                                // A trailing " 20:00:00" is removed before the length test. For
                                // example, 05-17 20:00:00 (14 characters) shrinks to 5 characters
                                // and takes the month-day branch.
                                string str= item.Dates[j].Field.Replace(" 20:00:00", "");
                                if (str.Length >= 10)
                                {
                                    str = item.Dates[j].Field.Substring(0, 10);
                                    if (Regex.IsMatch(str, @"[0-9]{4}-[0-9]{2}-[0-9]{2}"))
                                    {
                                        row[$"Event {j + 1} - Value"] = WriteCellToCSV(str);
                                    }
                                }
                                else if (str.Length == 5)
                                {
                                    str = item.Dates[j].Field.Substring(0, 5);
                                    if (Regex.IsMatch(str, @"[0-9]{2}-[0-9]{2}"))
                                    {
                                        row[$"Event {j + 1} - Value"] = WriteCellToCSV(str);
                                    }
                                }
                            }
                        }
                    }
                    if (item.RelatedNames != null)
                    {
                        for (int j = 0; j < item.RelatedNames.Count; j++)
                        {
                            row[$"Relation {j + 1} - Type"] = WriteCellToCSV(item.RelatedNames[j].Label?.ToLowerInvariant());
                            row[$"Relation {j + 1} - Value"] = WriteCellToCSV(item.RelatedNames[j].Field);
                        }
                    }
                    if (item.IMs != null)
                    {
                        for (int j = 0; j < item.IMs.Count; j++)
                        {
                            row[$"IM {j + 1} - Type"] = WriteCellToCSV(item.IMs[j].Label?.ToLowerInvariant());
                            // The Lable cell copies the Type cell written just above, so both hold
                            // the lowercased label.
                            row[$"IM {j + 1} - Lable"] = row[$"IM {j + 1} - Type"];
                            // Only the first IM entry's UserName is exported; the IM service name
                            // does not appear in the CSV.
                            if (item.IMs[j].Field != null && item.IMs[j].Field.Count > 0 && !string.IsNullOrEmpty(item.IMs[j].Field[0].UserName))
                            {
                                row[$"IM {j + 1} - Value"] = WriteCellToCSV(item.IMs[j].Field[0].UserName);
                            }
                        }
                    }
                    if (item.Profiles != null)
                    {
                        // Profiles are placed in the IM column group that follows the last IM. For
                        // example, with 2 IMs the first goes to "IM 3" and the next to "IM 4".
                        int count = item.IMs != null ? item.IMs.Count : 0;
                        for (int j = 0; j < item.Profiles.Count; j++)
                        {
                            row[$"IM {count + 1} - Type"] = WriteCellToCSV(item.Profiles[j].Label?.ToLowerInvariant());
                            row[$"IM {count + 1} - Lable"] = row[$"IM {count + 1} - Type"];
                            // Profiles export their User value, and their label fills both Type
                            // and Lable, the same way IMs do.
                            row[$"IM {count + 1} - Value"] = WriteCellToCSV(item.Profiles[j].User);
                            count++;
                        }
                    }
                    row["Notes"] = WriteCellToCSV(item.Notes);
                }
                // Header line: column names are written unquoted, each followed by a comma, so
                // every line ends with a comma.
                foreach (System.Data.DataColumn column in dt.Columns)
                {
                    _htmlStr.Append(column.ColumnName);
                    _htmlStr.Append(",");
                }
                _htmlStr.AppendLine();
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        // Cells were already quoted by WriteCellToCSV when they were set. Unset
                        // cells hold DBNull, which appends as empty text.
                        _htmlStr.Append(row[j]);
                        _htmlStr.Append(",");
                    }
                    _htmlStr.AppendLine();
                }
                // The whole table is built in memory and written in one call, as UTF-8 with a byte
                // order mark.
                File.WriteAllText(filePath, _htmlStr.ToString(), Encoding.UTF8);
                return 0;
            }
            catch (Exception ex)
            {

            }
            finally
            {
                _htmlStr.Clear();
            }
            return -1;
        }
        /// <summary>
        /// Quotes a value by CSV rules. A value containing a double quote is wrapped in quotes with
        /// each inner quote doubled. A value containing a comma or line feed is wrapped only.
        /// Anything else passes through unchanged, and null or empty returns empty. Example: a"b
        /// becomes "a""b", and Smith, Jr becomes "Smith, Jr".
        /// </summary>
        private static string WriteCellToCSV(string src)
        {
            if (string.IsNullOrEmpty(src))
                return string.Empty;
            if (src.Contains("\""))
                return "\"" + src.Replace("\"", "\"\"") + "\"";
            if (src.Contains(",")||src.Contains("\n"))
            {
                return "\"" + src + "\"";
            }
            return src;
        }

        /// <summary>
        /// Writes one vCard 3.0 file per contact into a ContactsVcf subfolder of rootDir, creating
        /// the folder if needed. titles[i].Item2 is the display name, titles[i].Item1 is an
        /// optional photo path, and contactInfos must line up by index. Each file is written as
        /// soon as its card is finished, so a failure partway through leaves the earlier cards on
        /// disk while the method returns -1.
        /// </summary>
        public static int SaveToVCF(string rootDir, List<Tuple<string, string>> titles, List<ContactBase>contactInfos)
        {
            try
            {
                rootDir = Path.Combine(rootDir, "ContactsVcf");
                if (!Directory.Exists(rootDir))
                    Directory.CreateDirectory(rootDir);
                for (int i = 0; i < titles.Count; i++)
                {
                    // The buffer holds one card at a time, so it is cleared at the start of every
                    // contact.
                    _htmlStr.Clear();
                    var infoItem = contactInfos[i];
                    string displayName = titles[i].Item2;
                    // The display name falls back to the first non-empty phone number, then the
                    // first non-empty email, then a localized no-name string. It also becomes the
                    // file name.
                    if (string.IsNullOrEmpty(displayName))
                    {
                        displayName = infoItem.Phones?.Where(p => !string.IsNullOrEmpty(p.Field)).FirstOrDefault()?.Field;
                        if (string.IsNullOrEmpty(displayName))
                            displayName = infoItem.EmailAddresses?.Where(p => !string.IsNullOrEmpty(p.Field)).FirstOrDefault()?.Field;
                        if (string.IsNullOrEmpty(displayName))
                            displayName = AppService.Component.Components.LanSer.GetString("ListView_CallHistory_NoName");
                    }
                    _htmlStr.AppendLine("BEGIN:VCARD");
                    _htmlStr.AppendLine("VERSION:3.0");
                    _htmlStr.Append("FN:");_htmlStr.AppendLine(displayName);
                    // N components are family;given;additional;prefix;suffix, and empty slots are
                    // kept as bare semicolons. Example: a contact with only FirstName Ann gives
                    // N:;Ann;;;.
                    _htmlStr.Append("N:");
                    if (!string.IsNullOrEmpty(infoItem.LastName))
                        _htmlStr.Append(infoItem.LastName);
                    _htmlStr.Append(";");
                    if (!string.IsNullOrEmpty(infoItem.FirstName))
                        _htmlStr.Append(infoItem.FirstName);
                    _htmlStr.Append(";");
                    if (!string.IsNullOrEmpty(infoItem.MiddleName))
                        _htmlStr.Append(infoItem.MiddleName);
                    _htmlStr.Append(";");
                    if (!string.IsNullOrEmpty(infoItem.Prefix))
                        _htmlStr.Append(infoItem.Prefix);
                    _htmlStr.Append(";");
                    if (!string.IsNullOrEmpty(infoItem.Suffix))
                        _htmlStr.Append(infoItem.Suffix);
                    _htmlStr.Append("\r\n");
                    if (!string.IsNullOrEmpty(infoItem.NickName))
                    {
                        _htmlStr.Append("NICKNAME:");
                        _htmlStr.AppendLine(infoItem.NickName);
                    }
                    if (!string.IsNullOrEmpty(infoItem.Birthday))
                    {
                        // The property name is written before the value is checked, so a birthday
                        // that matches neither shape produces BDAY with an empty value. A
                        // 5-character month-day value is prefixed with 1604- to form a full date.
                        _htmlStr.Append("BDAY;VALUE=DATE:");
                        if (infoItem.Birthday.Length >= 10)
                        {
                            string str = infoItem.Birthday.Substring(0, 10);
                            if (Regex.IsMatch(str, @"[0-9]{4}-[0-9]{2}-[0-9]{2}"))
                            {
                                _htmlStr.Append(str);
                            }
                        }
                        else if (infoItem.Birthday.Length == 5)
                        {
                            string str = infoItem.Birthday.Substring(0, 5);
                            if (Regex.IsMatch(str, @"[0-9]{2}-[0-9]{2}"))
                            {
                                _htmlStr.Append("1604-" + str);
                            }
                        }
                        _htmlStr.Append("\r\n");
                    }
                    // ORG is written when either part is present, as company;department, keeping
                    // the semicolon even when one side is empty.
                    if (!string.IsNullOrEmpty(infoItem.CompanyName) || !string.IsNullOrEmpty(infoItem.Department))
                    {
                        _htmlStr.Append("ORG:");
                        if (!string.IsNullOrEmpty(infoItem.CompanyName))
                            _htmlStr.Append(infoItem.CompanyName);
                        _htmlStr.Append(";");
                        if (!string.IsNullOrEmpty(infoItem.Department))
                            _htmlStr.Append(infoItem.Department);
                        _htmlStr.Append("\r\n");
                    }
                    if (!string.IsNullOrEmpty(infoItem.JobTitle))
                    {
                        _htmlStr.Append("TITLE:");
                        _htmlStr.AppendLine(infoItem.JobTitle);
                    }

                    if (!string.IsNullOrEmpty(infoItem.Notes))
                    {
                        _htmlStr.Append("NOTE:");
                        // Backslashes are escaped before line feeds, so the backslash introduced
                        // for each line break is not doubled. A multi-line note is therefore
                        // written on one line, with each break shown as backslash-n.
                        _htmlStr.AppendLine(infoItem.Notes.Replace("\\", "\\\\").Replace("\n", "\\n"));
                    }

                    if (infoItem.Phones != null)
                    {
                        for (int j = 0; j < infoItem.Phones.Count; j++)
                        {
                            // TEL, EMAIL and URL lines share one shape: TYPE= with the lowercased
                            // label only when a label exists, then a colon and the value, which
                            // may be empty.
                            _htmlStr.Append("TEL;");
                            if (!string.IsNullOrEmpty(infoItem.Phones[j].Label))
                            {
                                _htmlStr.Append("TYPE=");
                                _htmlStr.Append(infoItem.Phones[j].Label.ToLowerInvariant());
                            }
                            _htmlStr.Append(":");
                            if (!string.IsNullOrEmpty(infoItem.Phones[j].Field))
                                _htmlStr.Append(infoItem.Phones[j].Field);
                            _htmlStr.Append("\r\n");
                        }
                    }
                    if (infoItem.EmailAddresses != null)
                    {
                        for (int j = 0; j < infoItem.EmailAddresses.Count; j++)
                        {
                            _htmlStr.Append("EMAIL;");
                            if (!string.IsNullOrEmpty(infoItem.EmailAddresses[j].Label))
                            {
                                _htmlStr.Append("TYPE=");
                                _htmlStr.Append(infoItem.EmailAddresses[j].Label.ToLowerInvariant());
                            }
                            _htmlStr.Append(":");
                            if (!string.IsNullOrEmpty(infoItem.EmailAddresses[j].Field))
                                _htmlStr.Append(infoItem.EmailAddresses[j].Field);
                            _htmlStr.Append("\r\n");
                        }
                    }
                    if (infoItem.Urls != null)
                    {
                        for (int j = 0; j < infoItem.Urls.Count; j++)
                        {
                            _htmlStr.Append("URL;");
                            if (!string.IsNullOrEmpty(infoItem.Urls[j].Label))
                            {
                                _htmlStr.Append("TYPE=");
                                _htmlStr.Append(infoItem.Urls[j].Label.ToLowerInvariant());
                            }
                            _htmlStr.Append(":");
                            if (!string.IsNullOrEmpty(infoItem.Urls[j].Field))
                                _htmlStr.Append(infoItem.Urls[j].Field);
                            _htmlStr.Append("\r\n");
                        }
                    }

                    // itemIndex is shared by the IM, address, date and related-name groups, so
                    // each grouped pair of lines gets its own prefix. Example: 2 IMs and 1 address
                    // give item1, item2 and item3.
                    int itemIndex = 0;
                    if (infoItem.IMs != null)
                    {
                        for (int j = 0; j < infoItem.IMs.Count; j++)
                        {
                            itemIndex++;
                            // Each IM writes an IMPP line containing, in order: the label and a
                            // colon if present, the lowercased service and a colon if present,
                            // then the user name. A following line with the same item prefix
                            // carries X-ABLabel: only when a service is set.
                            _htmlStr.Append($"item{itemIndex}.");
                            _htmlStr.Append("IMPP;X-SERVICE-TYPE=");
                            if (!string.IsNullOrEmpty(infoItem.IMs[j].Label))
                            {
                                _htmlStr.Append(infoItem.IMs[j].Label);
                                _htmlStr.Append(":");
                            }
                            if(infoItem.IMs[j].Field!=null&& infoItem.IMs[j].Field.Count>0&& infoItem.IMs[j].Field[0]!=null)
                            {
                                var imItem = infoItem.IMs[j].Field[0];
                                if (!string.IsNullOrEmpty(imItem.IMService))
                                {
                                    _htmlStr.Append(imItem.IMService.ToLowerInvariant());
                                    _htmlStr.Append(":");
                                }
                                if (!string.IsNullOrEmpty(imItem.UserName))
                                    _htmlStr.Append(imItem.UserName);
                                _htmlStr.Append("\r\n");
                                _htmlStr.Append($"item{itemIndex}.");
                                if (!string.IsNullOrEmpty(imItem.IMService))
                                    _htmlStr.Append("X-ABLabel:");
                                _htmlStr.Append("\r\n");
                            }
                            else
                            {
                                // Without a usable Field, only the IMPP line is ended and no label
                                // line follows.
                                _htmlStr.Append("\r\n");
                            }
                        }
                    }
                    if (infoItem.StreetAddresses != null)
                    {
                        for (int j = 0; j < infoItem.StreetAddresses.Count; j++)
                        {
                            itemIndex++;
                            _htmlStr.Append($"item{itemIndex}.ADR");
                            // Only the first StreetItem is used. A null field list yields null,
                            // which AddAddress treats as having no components.
                            var stmodel = infoItem.StreetAddresses[j].Field?.FirstOrDefault();
                            if (!string.IsNullOrEmpty(infoItem.StreetAddresses[j].Label))
                            {
                                // A label equal to "other" in any case goes on a separate
                                // X-ABLabel line with its first letter capitalized, so OTHER
                                // becomes Other. Any other label goes into TYPE= in uppercase, so
                                // home becomes TYPE=HOME.
                                if (infoItem.StreetAddresses[j].Label.Equals("other", StringComparison.OrdinalIgnoreCase))
                                {
                                    // The two leading empty components fill the first two ADR
                                    // slots; AddAddress then writes street, city, region, postal
                                    // code and country.
                                    _htmlStr.Append(":;;");
                                    AddAddress(stmodel);
                                    _htmlStr.Append("\r\n");
                                    _htmlStr.Append($"item{itemIndex}.X-ABLabel:");
                                    string label = infoItem.StreetAddresses[j].Label.ToLowerInvariant();
                                    label = label.Substring(0, 1).ToUpper() + label.Substring(1);
                                    _htmlStr.Append("_$!<"+ label + ">!$_");

                                }
                                else
                                {
                                    _htmlStr.Append(";TYPE=");
                                    _htmlStr.Append(infoItem.StreetAddresses[j].Label.ToUpper());
                                    _htmlStr.Append(":;;");
                                    AddAddress(stmodel);
                                }
                            }
                            else
                            {
                                _htmlStr.Append(":;;");
                                AddAddress(stmodel);
                            }
                            _htmlStr.Append("\r\n");
                            // Every address, labelled or not, gets an X-ABADR line with the
                            // country code, which is empty when stmodel is null.
                            _htmlStr.Append($"item{itemIndex}.X-ABADR:");
                            _htmlStr.Append(stmodel?.CountryCode);
                            _htmlStr.Append("\r\n");
                        }
                    }
                    if (infoItem.Dates != null)
                    {
                        for (int j = 0; j < infoItem.Dates.Count; j++)
                        {
                            // Dates with an empty Field are skipped without using up an item
                            // number. Values follow the same shapes as the birthday, and month-day
                            // values get the 1604- prefix.
                            if (!string.IsNullOrEmpty(infoItem.Dates[j].Field))
                            {
                                itemIndex++;
                                _htmlStr.Append($"ITEM{itemIndex}.X-ABDATE:");
                                string str = infoItem.Dates[j].Field.Replace(" 20:00:00", "");
                                if (str.Length >= 10)
                                {
                                    string str1 = str.Substring(0, 10);
                                    if (Regex.IsMatch(str1, @"[0-9]{4}-[0-9]{2}-[0-9]{2}"))
                                    {
                                        _htmlStr.Append(str1);
                                    }
                                }
                                else if (str.Length == 5)
                                {
                                    string str1 = str.Substring(0, 5);
                                    if (Regex.IsMatch(str1, @"[0-9]{2}-[0-9]{2}"))
                                    {
                                        _htmlStr.Append("1604-" + str1);
                                    }
                                }
                                _htmlStr.Append("\r\n");
                                // A non-empty label is lowercased and then given a capital first
                                // letter, so ANNIVERSARY becomes Anniversary, before being wrapped
                                // in the marker text.
                                string label = infoItem.Dates[j].Label?.ToLowerInvariant();
                                if (!string.IsNullOrEmpty(label)&&label.Length >=1)
                                {
                                    _htmlStr.Append($"ITEM{itemIndex}.X-ABLABEL:");
                                    label = label.Substring(0, 1).ToUpper() + label.Substring(1);
                                    _htmlStr.Append("_$!<" + label + ">!$_");
                                    _htmlStr.Append("\r\n");
                                }
                            }
                        }
                    }

                    if (infoItem.RelatedNames != null)
                    {
                        for (int j = 0; j < infoItem.RelatedNames.Count; j++)
                        {
                            // Related names with an empty Field are skipped without using up an
                            // item number. Their labels get the same capitalization and wrapping
                            // as date labels.
                            if (!string.IsNullOrEmpty(infoItem.RelatedNames[j].Field))
                            {
                                itemIndex++;
                                _htmlStr.Append($"ITEM{itemIndex}.X-ABRELATEDNAMES:");
                                _htmlStr.Append(infoItem.RelatedNames[j].Field);
                                _htmlStr.Append("\r\n");
                                string label = infoItem.RelatedNames[j].Label?.ToLowerInvariant();
                                if (!string.IsNullOrEmpty(label))
                                {
                                    _htmlStr.Append($"ITEM{itemIndex}.X-ABLABEL:");
                                    label = label.Substring(0, 1).ToUpper() + label.Substring(1);
                                    _htmlStr.Append("_$!<" + label + ">!$_");
                                    _htmlStr.Append("\r\n");
                                }
                            }
                        }
                    }

                    // Item1 is read as a file path and embedded whole as base64. A missing or
                    // unreadable file throws, which stops the remaining contacts and returns -1.
                    string strPhoto = titles[i].Item1;
                    if (!string.IsNullOrEmpty(strPhoto))
                    {
                        _htmlStr.Append("PHOTO;ENCODING=b;TYPE=JPEG:");
                         _htmlStr.Append(Convert.ToBase64String(File.ReadAllBytes(strPhoto)));
                        _htmlStr.Append("\r\n");
                    }

                    // END:VCARD has no trailing line break. The file name comes from
                    // DiskSpaceHelper.GetUniqueFilePath using the display name and .vcf, and the
                    // text is written as UTF-8 without a byte order mark.
                    _htmlStr.Append("END:VCARD");
                    File.WriteAllText(DiskSpaceHelper.GetUniqueFilePath(rootDir, displayName, ".vcf"),
                        _htmlStr.ToString(), new UTF8Encoding(false));
                }
                return 0;
            }
            catch (Exception ex)
            {
    
            }
            finally
            {
                _htmlStr.Clear();
            }
            return -1;
        }

        /// <summary>
        /// Appends street;city;region;postal code;country, escaping line feeds in every part except
        /// the postal code. Empty parts keep their semicolons. A null item appends nothing, so the
        /// ADR value then ends right after the two leading separators.
        /// </summary>
        private static void AddAddress(StreetItem obj)
        {
            if (obj == null)
                return;
            if (!string.IsNullOrEmpty(obj.Street))
                _htmlStr.Append(obj.Street.Replace("\n", "\\n"));
            _htmlStr.Append(";");
            if (!string.IsNullOrEmpty(obj.City))
                _htmlStr.Append(obj.City.Replace("\n", "\\n"));
            _htmlStr.Append(";");
            if (!string.IsNullOrEmpty(obj.State))
                _htmlStr.Append(obj.State.Replace("\n", "\\n"));
            _htmlStr.Append(";");
            if (!string.IsNullOrEmpty(obj.PostalCode))
                _htmlStr.Append(obj.PostalCode);
            _htmlStr.Append(";");
            if (!string.IsNullOrEmpty(obj.Country))
                _htmlStr.Append(obj.Country.Replace("\n", "\\n"));
        }
    }
}
