/*
 * Flattens a FlowDocument into one FormattedText so its laid-out size can be measured. It walks
 * the content positions forward, appends each text run and adds newlines for breaks and blocks,
 * recording where each run lands. It then builds the FormattedText with the document's own font as
 * the default and applies each run's font over its recorded range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Mascot_TX
{
    /// <summary>
    /// Measuring helpers for the speech bubble's FlowDocument.
    /// </summary>
    public static class FlowDocumentExtension
    {
        /// <summary>
        /// Lays out the document's text as one FormattedText: each block and line break starts a
        /// new line, and every run keeps its own font family, size, weight, style and stretch. The
        /// DPI of visual sets the pixels per DIP.
        /// </summary>
        public static FormattedText GetFormattedText(this FlowDocument document, Visual visual)
        {
            StringBuilder text = new StringBuilder();
            // Each entry holds the run's start offset in text, its length, and the element whose
            // font it uses.
            List<Tuple<int, int, TextElement>> runs = new List<Tuple<int, int, TextElement>>();

            for (TextPointer pointer = document.ContentStart; pointer != null; pointer = pointer.GetNextContextPosition(LogicalDirection.Forward))
            {
                TextPointerContext context = pointer.GetPointerContext(LogicalDirection.Forward);
                if (context == TextPointerContext.Text)
                {
                    string runText = pointer.GetTextInRun(LogicalDirection.Forward);
                    // Text whose parent isn't a TextElement is still appended, but keeps the
                    // document's default font.
                    if (pointer.Parent is TextElement element)
                    {
                        // The offset is taken before the append, so it is the run's position in
                        // the final string.
                        runs.Add(Tuple.Create(text.Length, runText.Length, element));
                    }
                    text.Append(runText);
                }
                else if (context == TextPointerContext.ElementStart)
                {
                    DependencyObject element = pointer.GetAdjacentElement(LogicalDirection.Forward);
                    // A Block adds a newline only after text that doesn't already end in one.
                    // Paragraphs "Hi" and "Yo" give "Hi\nYo", with no empty first line. Each
                    // LineBreak always adds one, so blank lines survive.
                    if (element is LineBreak || (element is Block && text.Length > 0 && text[text.Length - 1] != '\n'))
                    {
                        text.Append('\n');
                    }
                }
            }

            FormattedText formattedText = new FormattedText(text.ToString(), CultureInfo.CurrentUICulture, document.FlowDirection,
                new Typeface(document.FontFamily, document.FontStyle, document.FontWeight, document.FontStretch),
                document.FontSize, document.Foreground, VisualTreeHelper.GetDpi(visual).PixelsPerDip);
            // Runs never overlap because offsets only grow, so each range gets exactly its own
            // element's font.
            foreach (Tuple<int, int, TextElement> run in runs)
            {
                formattedText.SetFontFamily(run.Item3.FontFamily, run.Item1, run.Item2);
                formattedText.SetFontSize(run.Item3.FontSize, run.Item1, run.Item2);
                formattedText.SetFontWeight(run.Item3.FontWeight, run.Item1, run.Item2);
                formattedText.SetFontStyle(run.Item3.FontStyle, run.Item1, run.Item2);
                formattedText.SetFontStretch(run.Item3.FontStretch, run.Item1, run.Item2);
            }
            return formattedText;
        }
    }
}
