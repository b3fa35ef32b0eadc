/*
 * Holds the font and colour settings for dialog text and lets Json.NET fill them in. Each field
 * has a DefaultValue that matches its initializer, and DefaultValueHandling.Populate gives a
 * property missing from the JSON that default. Json.NET calls the constructor marked
 * JsonConstructor, and it binds each value to the parameter whose name matches the property.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace Mascot_TX
{
    public class DialogContentTextSetting
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue("Microsoft JhengHei UI")]
        public string FontFamily = "Microsoft JhengHei UI";

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(16)]
        public double FontSize = 16;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(typeof(FontWeight), "Normal")]
        public FontWeight FontWeight = FontWeights.Normal;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(typeof(Brush), "Black")]
        public Brush Foreground = Brushes.Black;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate), DefaultValue(typeof(FontStyle), "Normal")]
        public FontStyle FontStyle = FontStyles.Normal;

        [JsonConstructor]
        public DialogContentTextSetting(string fontFamily, FontWeight fontWeight, double fontSize, Brush foreground, FontStyle fontStyle)
        {
            this.FontFamily = fontFamily;
            this.FontWeight = fontWeight;
            this.FontSize = fontSize;
            this.Foreground = foreground;
            this.FontStyle = fontStyle;
        }

        /// <summary>
        /// Only the family and size are set here. Weight, colour and style keep their field
        /// initializers: Normal, a black brush and Normal.
        /// </summary>
        public DialogContentTextSetting(string fontFamily, double fontSize)
        {
            this.FontFamily = fontFamily;
            this.FontSize = fontSize;
        }

        public DialogContentTextSetting() { }
    }
}
