/*
 * Shows DisplayText in a TextBlock and highlights each case-insensitive match of Key as its own
 * Run. When MaxWidth is set, it cuts the text before the first match so the match stays visible. A
 * change to DisplayText, Key or SearchCount calls CreateHighLightText. That method either sets
 * plain Text, shows one Run with the SearchCount, or splits the text with SplitText and
 * CreateKeyItem and stores the Runs in TextLine. Storing TextLine runs
 * OnTextLinesPropertychangedchanged, which trims the leading Run with MeasureTextWidth and fills
 * Inlines. The static highlight background and last-value fields are shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;

namespace UltData.Controls
{
    /// <summary>
    /// 带高亮的textbox
    /// </summary>
    public class HighlightTextBlock : TextBlock
    {
        /// <summary>
        /// Resolved from the IoC container at construction; MeasureTextWidth reads its current
        /// culture to choose the flow direction.
        /// </summary>
        private AppService.Component.ILanguageService lanService;
        /// <summary>
        /// Built from the font settings on the first MeasureTextWidth call and then reused, so
        /// later font changes do not reach the measurements.
        /// </summary>
        private Typeface _face;
        #region 初始化

        public HighlightTextBlock()
        {
            lanService = AppService.Core.IoC.Get<AppService.Component.ILanguageService>();
        }

        /// <summary>
        /// Measures the whole Text on one line with the block's font and the current culture, and
        /// compares it with Width. An unset Width is NaN, and a comparison with NaN is false, so
        /// the result is then false.
        /// </summary>
        private bool IsTextTrimmed(TextBlock textBlock)
        {
            var typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight,
                textBlock.FontStretch);
            var formattedText = new FormattedText(textBlock.Text, Thread.CurrentThread.CurrentCulture,
                textBlock.FlowDirection, typeface, textBlock.FontSize, textBlock.Foreground);
            return formattedText.Width > textBlock.Width;
        }

        /// <summary>
        /// Puts the full DisplayText in a tooltip only while the measured Text is wider than Width,
        /// and removes the tooltip otherwise.
        /// </summary>
        private void HighlightTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var textblock = sender as HighlightTextBlock;
            if (IsTextTrimmed(textblock))
            {
                ToolTipService.SetToolTip(textblock, textblock.DisplayText);
            }
            else
            {
                ToolTipService.SetToolTip(textblock, null);
            }
        }

        #endregion 初始化

        #region 属性

        /// <summary>
        /// The search word to highlight; changing it rebuilds the Runs from the current
        /// DisplayText.
        /// </summary>
        public static readonly DependencyProperty KeyProperty =
                     DependencyProperty.Register("Key", typeof(string), typeof(HighlightTextBlock),
                     new PropertyMetadata(null, OnKeyPropertyChanged));

        public string Key
        {
            get
            {
                return (string)GetValue(KeyProperty);
            }
            set
            {
                SetValue(KeyProperty, value);
            }
        }

        private static void OnKeyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as HighlightTextBlock).CreateHighLightText(d as HighlightTextBlock, (d as HighlightTextBlock).DisplayText);
        }

        private void SetDefault(List<Inline> lines)
        {
            var bc = new System.Windows.Media.BrushConverter();
            var brush1 = (Brush)bc.ConvertFromString("#F3F6F9");
            Brush brush2 = (Brush)bc.ConvertFromString("Transparent");
            if (lines?.Count > 0)
            {
                foreach (var item in lines)
                {
                    if (item is Run == false) continue;
                    item.Foreground = brush1;
                    item.Background = brush2;
                }
            }
        }

        /// <summary>
        /// Prefix that OnTextLinesPropertychangedchanged puts in front of the first Run; its
        /// measured width is taken out of the room left for the leading text.
        /// </summary>
        public static readonly DependencyProperty StartMarkProperty =
                 DependencyProperty.Register("StartMark", typeof(string), typeof(HighlightTextBlock));

        public string StartMark
        {
            get
            {
                return (string)GetValue(StartMarkProperty);
            }
            set
            {
                SetValue(StartMarkProperty, value);
            }
        }

        /// <summary>
        /// 显示的文本
        /// </summary>
        public static readonly DependencyProperty DisplayTextProperty =
            DependencyProperty.Register("DisplayText", typeof(string), typeof(HighlightTextBlock),
            new PropertyMetadata(null, OnDisTextChanged));

        /// <summary>
        /// Static, so they hold the DisplayText and Key of the latest CreateHighLightText call on
        /// any instance.
        /// </summary>
        private static string lastDisplaText = string.Empty;
        private static string lastKey = string.Empty;

        public string DisplayText
        {
            get
            {
                return (string)GetValue(DisplayTextProperty);
            }
            set
            {
                SetValue(DisplayTextProperty, value);
            }
        }

        private static void OnDisTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string result = (string)e.NewValue;
            (d as HighlightTextBlock).CreateHighLightText(d as HighlightTextBlock, result);
        }

        /// <summary>
        /// Highlight foreground as a color string for BrushConverter. If it is empty, CreateKeyItem
        /// leaves matches in the normal foreground.
        /// </summary>
        public static readonly DependencyProperty HighLightBrushProperty =
                     DependencyProperty.Register("HighLightBrush", typeof(string), typeof(HighlightTextBlock),
                     new PropertyMetadata("#EB9B17"));

        public string HighLightBrush
        {
            get
            {
                return (string)GetValue(HighLightBrushProperty);
            }
            set
            {
                SetValue(HighLightBrushProperty, value);
            }
        }

        /// <summary>
        /// Highlight background as a color string, where empty means Transparent. CreateKeyItem
        /// reads it only until the shared _bgb brush has been set.
        /// </summary>
        public static readonly DependencyProperty HightLightBgBrushProperty =
                     DependencyProperty.Register("HightLightBgBrush", typeof(string), typeof(HighlightTextBlock),
                     new PropertyMetadata(string.Empty));

        public string HightLightBgBrush
        {
            get
            {
                return (string)GetValue(HightLightBgBrushProperty);
            }
            set
            {
                SetValue(HightLightBgBrushProperty, value);
            }
        }

        /// <summary>
        /// 搜索个数
        /// </summary>
        public static readonly DependencyProperty SearchCountProperty =
            DependencyProperty.Register("SearchCount", typeof(int), typeof(HighlightTextBlock),
            new PropertyMetadata(0, new PropertyChangedCallback(CreateHighLightText)));

        /// <summary>
        /// Above 1, CreateHighLightText shows only this number as a single Run instead of the
        /// highlighted text; 0 or 1 gives normal highlighting. Changing it rebuilds the Runs.
        /// </summary>
        public int SearchCount
        {
            get
            {
                return (int)GetValue(SearchCountProperty);
            }
            set
            {
                SetValue(SearchCountProperty, value);
            }
        }

        /// <summary>
        /// 显示专用的textrun
        /// </summary>
        public static readonly DependencyProperty TextLineProperty =
            DependencyProperty.Register("TextLine", typeof(List<Inline>), typeof(HighlightTextBlock),
            new PropertyMetadata(null, OnTextLinesPropertychangedchanged));

        /// <summary>
        /// Runs built by CreateHighLightText. Assigning a list replaces Inlines with it, and the
        /// trimming may edit the list in place first.
        /// </summary>
        public List<Inline> TextLine
        {
            get
            {
                return (List<Inline>)GetValue(TextLineProperty);
            }
            set
            {
                SetValue(TextLineProperty, value);
            }
        }

        public static readonly DependencyProperty IsLongTextProperty =
                 DependencyProperty.Register("IsLongText", typeof(bool), typeof(HighlightTextBlock),
                 new PropertyMetadata(false));

        public bool IsLongText
        {
            get
            {
                return (bool)GetValue(IsLongTextProperty);
            }
            set
            {
                SetValue(IsLongTextProperty, value);
            }
        }

        /// <summary>
        /// 设置段落属性
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnTextLinesPropertychangedchanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Old inlines are cleared before anything else, so a null list leaves the block with
            // no Runs.
            HighlightTextBlock textblock = d as HighlightTextBlock;
            if (textblock != null)
            {
                textblock.Inlines.Clear();
                var lines = e.NewValue as List<Inline>;
                if (lines != null)
                {
                    string key = textblock.Key;
                    // Trimming is considered only with at least two inlines, that is, text split
                    // around a match. The single-Run count is not trimmed.
                    if (lines.Count >= 2 && !lines[0].Equals(key))//第一个不是key，那么有可能是截取开头了
                    {
                        //最大宽度减去...的宽度，减去1是为了有安全距离
                        double triW = textblock.MeasureTextWidth("...") + 1;
                        //最大宽度减去key的宽度，如果小于0，那么就显示...{key}
                        double keyW = textblock.MeasureTextWidth(key);
                        // If the key plus an ellipsis cannot fit in MaxWidth, all other text is
                        // dropped and only an ellipsis and the highlighted key remain. MaxWidth
                        // defaults to positive infinity, so then this test and the later width
                        // test both fail and only StartMark is applied.
                        if (keyW + triW >= textblock.MaxWidth)
                        {
                            string first = string.Empty;
                            if (lines.Count > 0)
                                first = (lines[0] as Run).Text;
                            lines.Clear();
                            // The ellipsis is left out when the first Run's text exactly equals
                            // the key, meaning nothing stood before the match.
                            if (!first.Equals(key))
                            {
                                lines.Add(new Run("..."));
                            }
                            // This branch falls back to #FF0AB3CB when HighLightBrush is empty.
                            // For the background it prefers the shared _bgb over
                            // HightLightBgBrush.
                            lines.Add(new Run(key)
                            {
                                Foreground = (Brush)new BrushConverter().ConvertFromString(string.IsNullOrEmpty(textblock.HighLightBrush) ? "#FF0AB3CB" : textblock.HighLightBrush),
                                Background = _bgb == null ? (Brush)new BrushConverter().ConvertFromString(string.IsNullOrEmpty(textblock.HightLightBgBrush) ? "Transparent" : textblock.HightLightBgBrush) : _bgb
                            });
                        }
                        else
                        {
                            //剩余的宽度
                            double leftW = textblock.MaxWidth - keyW;
                            //startMark
                            if (!string.IsNullOrEmpty(textblock.StartMark))
                            {
                                // StartMark is added in front of the first Run below, so its width
                                // is reserved here.
                                double startw = textblock.MeasureTextWidth(textblock.StartMark);
                                leftW = leftW - startw;
                            }

                            //截取活多余部分
                            string startTxt = (lines[0] as Run).Text.ToString();
                            // Only a leading Run wider than the room left is cut, and the part
                            // kept is its tail, next to the match.
                            if (textblock.MeasureTextWidth(startTxt) > leftW)
                            {
                                //逐渐吧开头截断
                                leftW = leftW - triW;
                                // With more than two Runs, room for a further ellipsis is
                                // reserved.
                                if (lines.Count > 2)
                                {
                                    leftW -= triW;
                                }
                                int i = 2;
                                // Each pass drops i characters from the front and measures again,
                                // estimating the next cut from the average character width plus 2.
                                // Example with evenly wide characters: 100 characters 500 wide and
                                // leftW 200. Dropping 2 leaves 98 characters 490 wide, so needcut
                                // = floor(290 / 5) + 2 = 60. Dropping 60 leaves 38 characters 190
                                // wide, which fits. The loop also stops once the cut is not
                                // shorter than the remaining text, and keeps that remainder as it
                                // is.
                                while (i < startTxt.Length)
                                {
                                    startTxt = startTxt.Substring(i);
                                    double showW = textblock.MeasureTextWidth(startTxt);
                                    if (showW <= leftW)
                                    {
                                        break;
                                    }
                                    else
                                    {
                                        int needcut = (int)Math.Floor((showW - leftW) / (showW / startTxt.Length)) + 2;
                                        i = needcut;
                                    }
                                }
                                (lines[0] as Run).Text = textblock.StartMark + "..." + startTxt;
                            }
                            else if (!string.IsNullOrEmpty(textblock.StartMark))
                            {
                                (lines[0] as Run).Text = textblock.StartMark + startTxt;
                            }
                        }
                    }
                    textblock.Inlines.AddRange(lines);
                }
            }
        }

        /// <summary>
        /// Width of text on one line in the cached typeface and the current FontSize, counting
        /// trailing spaces. The flow direction is right-to-left only for the ar-AE culture of the
        /// language service. Used for both this control's trimming and the shortening in
        /// HighlighttTextBlockEx.
        /// </summary>
        internal double MeasureTextWidth(string text)//测量宽度
        {
            //弄成一个成员可能省点事，毕竟非英文语言目前目前没用到，目前测试也能用
            if (_face == null)
            {
                _face = new Typeface(FontFamily, FontStyle, FontWeight, FontStretch);
            }
            FlowDirection fd;
            if (lanService.CurrentInfo.Culture.Name == "ar-AE")
            {
                fd = FlowDirection.RightToLeft;
            }
            else
            {
                fd = FlowDirection.LeftToRight;
            }

            FormattedText ft = new FormattedText(
             text,
             System.Globalization.CultureInfo.InvariantCulture,
             fd,
            _face,
             FontSize,
             Brushes.Black);
            return ft.WidthIncludingTrailingWhitespace;
        }

        /// <summary>
        /// Highlight background shared by every instance. The first CreateKeyItem call sets it from
        /// that instance's HightLightBgBrush, or Transparent, and later calls reuse it.
        /// </summary>
        private static Brush _bgb = null;

        /// <summary>
        /// 创建高亮的text
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void CreateHighLightText(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // SearchCount callback; it ignores the event values and rebuilds from the current
            // DisplayText.
            HighlightTextBlock textblock = d as HighlightTextBlock;
            if (textblock != null)
            {
                textblock.CreateHighLightText(textblock, textblock.DisplayText);
            }
        }

        /// <summary>
        /// 更加key设置高亮
        /// </summary>
        /// <param name="tb"></param>
        /// <param name="text"></param>
        internal void CreateHighLightText(HighlightTextBlock tb, string text)
        {
            try
            {
                // Empty text skips TextLine; setting Text replaces whatever inlines the previous
                // call left.
                if (string.IsNullOrEmpty(text))
                {
                    tb.Text = string.Empty;
                    return;
                }
                // Without a key, or when the key does not occur ignoring case, the text is shown
                // as plain Text. This check also keeps SplitText from getting an empty key.
                if (string.IsNullOrEmpty(tb.Key) || text.IndexOf(tb.Key, StringComparison.CurrentCultureIgnoreCase) < 0)
                {
                    tb.Text = text;
                    return;
                }
                List<Inline> lines = new List<Inline>();
                if (tb.SearchCount <= 1)
                {
                    // Every caller passes the block itself as tb, so this and tb are the same
                    // control here.
                    CreateKeyItem(this, text, tb.Key, lines);
                }
                else
                {
                    var run = new Run(string.Format("{0}", tb.SearchCount));
                    lines.Add(run);
                }
                // A new list is assigned each time, so TextLine changes and
                // OnTextLinesPropertychangedchanged trims and shows the Runs.
                tb.TextLine = lines;
            }
            catch (Exception ex)
            { }
            finally
            {
                // Runs on every exit, including the early returns and a swallowed exception.
                lastDisplaText = tb.DisplayText;
                lastKey = tb.Key;
            }
        }

        /// <summary>
        /// 这个逻辑是按照key分割文本，然后在对应的高亮处理
        /// </summary>
        /// <param name="tb"></param>
        /// <param name="result"></param>
        /// <param name="key"></param>
        /// <param name="lines"></param>
        private static void CreateKeyItem(HighlightTextBlock tb, string result, string key, List<Inline> lines)
        {
            if (_bgb == null)
                _bgb = (Brush)new BrushConverter().ConvertFromString(string.IsNullOrEmpty(tb.HightLightBgBrush) ? "Transparent" : tb.HightLightBgBrush);

            // Example: text "abcAbx" with key "ab" splits into "", "ab", "c", "Ab", "x". The empty
            // piece is skipped, and both "ab" and "Ab" are highlighted.
            var list = SplitText(result, key); //切割文本
            // One piece means no match, so the whole text becomes one plain Run.
            if (list.Count == 1)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    var defaultrun = new Run(result);
                    lines.Add(defaultrun);
                }
            }
            else
            {
                foreach (var item in list)
                {
                    // Line breaks and tabs are removed only for the empty test and the key
                    // comparison; the Run keeps the piece unchanged.
                    var replacestr = item.Replace("\r\n", string.Empty)
                        .Replace("\n", string.Empty)
                        .Replace("\t", string.Empty);

                    if (!string.IsNullOrEmpty(replacestr))
                    {
                        Run run = new Run(item);

                        if (replacestr.Equals(key, StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (!string.IsNullOrEmpty(tb.HighLightBrush))
                            {
                                run.Foreground = (Brush)new BrushConverter().ConvertFromString(tb.HighLightBrush);
                            }
                            run.Background = _bgb;
                        }
                        lines.Add(run);
                    }
                }
            }
        }

        /// <summary>
        /// Cuts result at each case-insensitive match of key, in order: the text before the match
        /// (possibly empty), then the match in its own casing, and finally the rest after the last
        /// match. The match length comes from key.Length, so key must not be empty.
        /// </summary>
        private static List<string> SplitText(string result, string key)
        {
            var list = new List<string>();
            int firstIndex = result.IndexOf(key, StringComparison.CurrentCultureIgnoreCase); //找第一次出现位置
            for (; firstIndex >= 0; firstIndex = result.IndexOf(key, StringComparison.CurrentCultureIgnoreCase))
            {
                var str1 = result.Substring(0, firstIndex);
                list.Add(str1);
                // result is shortened from the front on each pass, so the next IndexOf searches
                // only what follows the last match.
                result = result.Substring(str1.Length);

                string str2 = result.Substring(0, key.Length);
                list.Add(str2);
                result = result.Substring(str2.Length);
            }

            list.Add(result); //添加剩下的文本
            return list;
        }
        #endregion 属性
    }
}
