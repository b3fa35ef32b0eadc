/*
 * Two multi-binding converters. ImageSourceConverter rescales a bitmap to the animation's maximum
 * size times a scale factor. SumConverter adds up all bound values and returns a double or an int
 * depending on the type of the first value.
 */
using Mascot_TX;
using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Mascot_TX 
{
    public class ImageSourceConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The original image is returned if a cast throws; a first value that is not yet a
            // bitmap gives null.
            var ResultImage = values[0] as BitmapSource;

            try
            {
                var SourceImage = (BitmapSource)values[0];
                var ImageScale = (double)values[1];
                var AnimationCombinedData = (Animation_CombinedData)values[2];

                // Example: a maximum size of 400 wide by 300 high at scale 0.5 gives a target 200
                // wide by 150 high. The int casts truncate fractions toward zero.
                var size = new System.Drawing.Size
                {
                    Height = (int)(AnimationCombinedData.Animation_Parameter.MaxSize_H * ImageScale),
                    Width = (int)(AnimationCombinedData.Animation_Parameter.MaxSize_W * ImageScale)
                };

                // This becomes null if re-encoding fails, because the helper logs the error and
                // returns null instead of throwing.
                ResultImage = ImageHelper.BitmapSource2BitmapImage(SourceImage, size);
            }
            catch (Exception ex)
            {
                Mascot_TX.Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return ResultImage;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class SumConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double returnValue = 0;

            foreach(var val in values)
            {
                returnValue += System.Convert.ToDouble(val);
            }

            // Example: 1.5 and 2 sum to 3.5, which is returned as-is when the first value is a
            // double and truncated to 3 otherwise. An empty array or a null first value throws
            // here.
            if (values[0].GetType() == typeof(double))
                return returnValue;
            else
                return (int)returnValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
