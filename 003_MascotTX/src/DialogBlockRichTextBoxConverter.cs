/*
 * Computes layout values for a dialog text block from several bound values, picking the formula by
 * the string converter parameter: "Height", "Width" or "Margin". Any other parameter, or a cast
 * that throws, returns the first bound value unchanged, and errors are logged rather than
 * rethrown.
 */
using Mascot_TX;
using System;
using System.Windows;
using System.Windows.Data;

namespace Mascot_TX
{
    public class DialogBlockRichTextBoxConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object outputValue = values[0];

            try
            {
                // The parameter is cast, not converted, so a non-string parameter throws into the
                // catch and the first value is returned.
                if ((string)parameter == "Height")
                {
                    var ActualHeight = (double)values[0];
                    var Margin = (Thickness)values[1];
                    var DotHeigh = (double)values[2];

                    // Example: height 200, margin top 10 and bottom 10, dot height 16 gives 200 -
                    // 20 - 16 = 164.
                    outputValue = (ActualHeight - Margin.Top - Margin.Bottom) - DotHeigh;
                }
                else if ((string)parameter == "Width")
                {
                    var ActualWidth = (double)values[0];
                    var Margin = (Thickness)values[1];

                    // Example: width 300 with left margin 12 and right margin 8 gives 280.
                    outputValue = ActualWidth - Margin.Left - Margin.Right;
                }
                else if ((string)parameter == "Margin")
                {
                    var Margin = (Thickness)values[0];
                    var MarginTickness = (double)values[1];

                    // Every side shrinks by the same amount, and a side smaller than that amount
                    // ends up negative.
                    outputValue = new Thickness(Margin.Left - MarginTickness, Margin.Top - MarginTickness, Margin.Right - MarginTickness, Margin.Bottom - MarginTickness);
                }
            }
            catch (Exception ex)
            {
                Mascot_TX.Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return outputValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
