/*
 * When DisplayText is wider than MaxWidth, shows a copy shortened in the middle: the start, an
 * ellipsis, and an end kept from just before the last dot. The copy goes through
 * CreateHighLightText, so highlighting and leading trimming still apply, and it replaces what the
 * DisplayText callback built.
 */
using System;
using System.Linq;
using System.Windows;

namespace UltData.Controls
{
    public class HighlighttTextBlockEx : HighlightTextBlock
    {
        public HighlighttTextBlockEx()
        {
            // Removing first keeps the handler from being attached twice.
            this.SizeChanged -= HighlightTextBlock_SizeChanged;
            this.SizeChanged += HighlightTextBlock_SizeChanged;
        }
        private void HighlightTextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var textblock = sender as HighlighttTextBlockEx;
            if (!string.IsNullOrEmpty(textblock.DisplayText))
            {
                if (textblock.MaxWidth < MeasureTextWidth(textblock.DisplayText))//长文本，进行特殊处理
                {
                    textblock.Inlines.Clear();
                    // For "report_final.docx" the end kept is "nal.docx"; without a dot, it is the
                    // last three characters.
                    string endString = string.Empty;
                    //截取显示内容
                    if (textblock.DisplayText.Contains("."))
                        endString = textblock.DisplayText.Substring(Math.Max(0, textblock.DisplayText.LastIndexOf('.') - 3));
                    else
                        endString = textblock.DisplayText.Substring(textblock.DisplayText.Length - 3);
                    string triString = "...";
                    // The count of leading characters is the free width divided by the width of
                    // "w".
                    var startString = textblock.DisplayText.Substring(0, Math.Max(0, (int)Math.Floor((textblock.MaxWidth - MeasureTextWidth($"{endString}{triString}")) / MeasureTextWidth($"w"))));
                    textblock.CreateHighLightText(textblock, $"{startString}{triString}{endString}");
                }
                else
                {
                    textblock.CreateHighLightText(textblock, textblock.DisplayText);
                }
            }
            e.Handled = true;
        }
    }
}
