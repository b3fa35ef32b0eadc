/*
 * Two multi-value converters turn a 0 to 100 value and a width into a horizontal position for
 * binding; neither converts back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Mascot_TX
{
    #region Converter
    /// <summary>
    /// Position = value / 100 × width, so value 25 on a 200-wide bar gives 50. Both inputs must be
    /// boxed doubles; anything else, such as an unset binding value, is logged and 0.0 returned.
    /// </summary>
    public class RulerTickConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double _Position = 0.0;
            try
            {
                double _Value = (double)values[0];
                double _ActualWidth = (double)values[1];

                _Position = _Value / 100.0 * _ActualWidth;
            }catch(Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return _Position;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Expects value and width as doubles and the tick count as an Int32; a cast failure is logged
    /// and 0.0 returned.
    /// </summary>
    public class MagicBarConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double _Position = 0.0;
            try
            {
                double _Value = (double)values[0];
                double _ActualWidth = (double)values[1];
                Int32 _tickCount = (Int32)values[2];

                // 魔法數字
                double _actualBoundary = (_ActualWidth / (double)_tickCount);

                // Below 90 the position snaps up to a whole number of tick widths: with width 140
                // and 14 ticks each tick is 10, so value 50 gives Ceiling(50 / 7) = 8 ticks,
                // position 80. From 90 up it returns the full width.
                if (_Value < 90)
                {
                    // 假如數值小於90，就不可能撥太長
                    _Position = Math.Ceiling(_Value / 7.0) * _actualBoundary;
                }
                else
                {
                    _Position = _ActualWidth;
                }
                
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
            return _Position;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
