// Stand-in for AppService's language service: reads the program's language files (one "key=value" a line).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace AppService.Component
{
    public interface ILanguageService
    {
        event EventHandler<LanguageChangedEventArgs> LanguageChangedEvent;

        LanguageInfo CurrentInfo { get; }

        string GetString(string key);

        void ChangeLanguage(string name);
    }

    public class LanguageInfo
    {
        public LanguageInfo(string name, CultureInfo culture)
        {
            Name = name;
            Culture = culture;
        }

        /// <summary>The language's file name, such as "en".</summary>
        public string Name { get; }

        public CultureInfo Culture { get; }
    }

    public class LanguageChangedEventArgs : EventArgs
    {
        public LanguageChangedEventArgs(LanguageInfo newValue)
        {
            NewValue = newValue;
        }

        public LanguageInfo NewValue { get; }
    }

    /// <summary>
    /// Each language is the file NAME.txt in the folder. A line holds a key, "=" and the text; "\n" in
    /// the text is a line break; blank lines and lines starting with "#" are skipped. The key
    /// LanguageCulture names the language's culture.
    /// </summary>
    public class LanguageService : ILanguageService
    {
        private const string CultureKey = "LanguageCulture";
        private readonly string _folder;
        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        public LanguageService(string folder)
        {
            _folder = folder;
        }

        public event EventHandler<LanguageChangedEventArgs> LanguageChangedEvent;

        public LanguageInfo CurrentInfo { get; private set; }

        /// <summary>The text of the key in the current language; the key itself when the file lacks it.</summary>
        public string GetString(string key)
        {
            return key != null && _texts.TryGetValue(key, out var text) ? text : key;
        }

        /// <summary>Loads the language's file and tells the listeners; a missing file throws and
        /// leaves the current language as it was.</summary>
        public void ChangeLanguage(string name)
        {
            var texts = new Dictionary<string, string>();
            foreach (var line in File.ReadAllLines(Path.Combine(_folder, name + ".txt")))
            {
                int split = line.IndexOf('=');
                if (split <= 0 || line.StartsWith("#"))
                {
                    continue;
                }
                texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Replace("\\n", "\n");
            }
            texts.TryGetValue(CultureKey, out var culture);
            _texts = texts;
            CurrentInfo = new LanguageInfo(name, new CultureInfo(culture ?? name));
            LanguageChangedEvent?.Invoke(this, new LanguageChangedEventArgs(CurrentInfo));
        }
    }
}
