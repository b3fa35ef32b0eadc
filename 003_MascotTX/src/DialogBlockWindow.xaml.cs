/*
 * Shows the mascot's speech bubble: a borderless tool window whose text area is a rich text box
 * and whose outline is a clipped-corner shape redrawn whenever its size changes. UpdateText is the
 * entry point. It hides the bubble, loads plain text or a XAML document, applies font settings
 * scaled by Scale, resizes the window to fit the text and shows it again. Resizing raises
 * SizeChanged, which reruns UpdateUI to rebuild the outline and background and then asks
 * MainWindow.tempMainWindow to reposition the bubble. UpdateScale must run before text is shown,
 * because the font size, margins and background thresholds all read the Scale it sets.
 */
namespace Mascot_TX
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;


    public partial class DialogBlockWindow : Window, INotifyPropertyChanged
    {
        #region Field

        /// <summary>
        /// These are canvas height thresholds, before scaling, that choose between the one-, two-
        /// and three-layer background brushes in UpdateBackground.
        /// </summary>
        private const double DialogBackground_Default_Level1 = 144d;
        private const double DialogBackground_Default_Level2 = 270d;

        /// <summary>
        /// This is the font for plain-text content that has no setting of its own. UpdateFontFamily
        /// replaces it when the user picks another font.
        /// </summary>
        public string RichTextBox_FontFamily = "Microsoft JhengHei UI";
        private const double RichTextBox_Default_FontSize = 18d;
        /// <summary>
        /// This floor keeps a scaled font size from going negative.
        /// </summary>
        private const double RichTextBox_Default_FontSize_min = 0d;
        private static readonly Thickness RichTextBox_Default_Margin = new Thickness(20d);

        private const double DialogBlock_Default_StrokeThickness = 8d;

        private const double DialogBlock_Default_MaxWidth = 356d;
        private const double DialogBlock_Default_minWidth = 176d;
        private const double DialogBlock_Default_MaxHeight = 472d;
        private const double DialogBlock_Default_minHeight = 92d;

        public bool canShow = true;

        /// <summary>
        /// The colour of the hyperlink under the pointer before it was highlighted, put back when
        /// the pointer leaves it.
        /// </summary>
        private Brush hyperlinkForeground;

        #endregion Field

        public DialogBlockWindow(double scale)
        {
            try
            {
                DataContext = this;
                InitializeComponent();

                UpdateScale(scale);

                // The 150 values 30 to 179 are put in an order driven by a new random number and
                // become icon items with heights from 3.0 to 17.9; for example, 57 gives 5.7.
                foreach (var i in Enumerable.OrderBy(Enumerable.Range(30, 150), n => n * n * new Random().Next()).ToList())
                {
                    topIconListBoxItem.Add(new TopIconListBoxItem(i / 10d));
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #region Property

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These are the items bound to the top icon row; the order set in the constructor is the
        /// order in which they are drawn.
        /// </summary>
        private ObservableCollection<TopIconListBoxItem> _topIconListBoxItem = new ObservableCollection<TopIconListBoxItem>();

        public ObservableCollection<TopIconListBoxItem> topIconListBoxItem
        {
            get => _topIconListBoxItem;
            set
            {
                _topIconListBoxItem = value;
                NotifyPropertyChanged("topIconListBoxItem");
            }
        }

        private double _Scale = 1d;

        public double Scale
        {
            get => _Scale;
            set
            {
                _Scale = value;
                NotifyPropertyChanged("Scale");
            }
        }

        /// <summary>
        /// The size limits start at the unscaled defaults; the code shown here never changes them.
        /// </summary>
        private double _DialogBlock_MaxWidth = DialogBlock_Default_MaxWidth;

        public double DialogBlock_MaxWidth
        {
            get => _DialogBlock_MaxWidth;
            set
            {
                _DialogBlock_MaxWidth = value;
                NotifyPropertyChanged("DialogBlock_MaxWidth");
            }
        }

        private double _DialogBlock_minWidth = DialogBlock_Default_minWidth;

        public double DialogBlock_minWidth
        {
            get => _DialogBlock_minWidth;
            set
            {
                _DialogBlock_minWidth = value;
                NotifyPropertyChanged("DialogBlock_minWidth");
            }
        }

        private double _DialogBlock_MaxHeight = DialogBlock_Default_MaxHeight;

        public double DialogBlock_MaxHeight
        {
            get => _DialogBlock_MaxHeight;
            set
            {
                _DialogBlock_MaxHeight = value;
                NotifyPropertyChanged("DialogBlock_MaxHeight");
            }
        }

        private double _DialogBlock_minHeight = DialogBlock_Default_minHeight;

        public double DialogBlock_minHeight
        {
            get => _DialogBlock_minHeight;
            set
            {
                _DialogBlock_minHeight = value;
                NotifyPropertyChanged("DialogBlock_minHeight");
            }
        }

        private double _DialogBlock_StrokeThickness = DialogBlock_Default_StrokeThickness;

        public double DialogBlock_StrokeThickness
        {
            get => _DialogBlock_StrokeThickness;
            set
            {
                _DialogBlock_StrokeThickness = value;
                NotifyPropertyChanged("DialogBlock_StrokeThickness");
            }
        }

        /// <summary>
        /// The margin around the text, 20 on each side before scaling; UpdateScale multiplies it by
        /// Scale.
        /// </summary>
        private Thickness _TextBlockMargin = RichTextBox_Default_Margin;

        public Thickness TextBlockMargin
        {
            get => _TextBlockMargin;
            set
            {
                _TextBlockMargin = value;
                NotifyPropertyChanged("TextBlockMargin");
            }
        }

        /// <summary>
        /// The active background thresholds, recomputed from the defaults by UpdateScale.
        /// </summary>
        private double DialogBackground_Level1 = DialogBackground_Default_Level1;
        private double DialogBackground_Level2 = DialogBackground_Default_Level2;

        #endregion Property

        #region Event

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty item makes UpdateText hide the window and return, so the bubble starts
                // hidden until real content arrives.
                UpdateText(new ContentItem(""));
                MainWindow.tempMainWindow.UpdateDialogBlockWindowLocation(0);
                // The tool-window extended style keeps the bubble off the taskbar and out of the
                // Alt+Tab list.
                WindowHelper.SetWindowExStyle(this, WindowHelper.ExtendedWindowStyles.WS_EX_TOOLWINDOW);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Root_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ChangedButton == MouseButton.Right)
                {
                    Hide();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // In Ratio mode UpdateUI derives the corner size from the window itself, so the
                // 0.3 passed here is not used.
                UpdateUI(0.3, "Ratio");
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void TextBlockData_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The box is sized to its widest line including trailing spaces, plus 20 units of
                // slack, so lines do not wrap before UpdateTextBlockDataUI measures the height.
                TextBlockData.Width = TextBlockData.Document.GetFormattedText(this).WidthIncludingTrailingWhitespace + 20;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void TextBlockData_HyperlinkClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var url = ((Hyperlink)e.Source).NavigateUri.ToString();
                Logger.WriteLog(LogType.INFO_LOG, "Open uri : {0}", url);
                // The link's URI string goes straight to Process.Start; any failure is only
                // logged.
                System.Diagnostics.Process.Start(url);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Hyperlink_OnMouseEvent(object sender, MouseEventArgs e)
        {
            try
            {
                var link = (Hyperlink)sender;
                // The brush in place before the pointer entered is kept in one shared field.
                // Because the leave event restores that brush, enter and leave must pair up on the
                // same link.
                if (e.RoutedEvent.Name == "MouseEnter")
                {
                    hyperlinkForeground = link.Foreground;
                    link.Foreground = new SolidColorBrush(Color.FromRgb(0xFF, 0x60, 0x30));
                }
                else if (e.RoutedEvent.Name == "MouseLeave")
                    link.Foreground = hyperlinkForeground;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        #endregion Event

        #region Method

        public void UpdateUI(double value, string valueType)
        {
            try
            {
                // The outline covers the window minus the top icon row.
                double canvasActualWidth = this.Width;
                double canvasActualHeight = this.Height - TopIconGrid.ActualHeight;

                PathGeometry pathGeometry_Block = new PathGeometry();
                double panelWidth = 0d;
                double ratioX = 10d;
                double ratioY = 10d;

                // The corner cut is a tenth of the shorter side, expressed as a percentage of the
                // other axis. For example, 300 wide by 200 high gives panelWidth 20, ratioX
                // 20/300*100 ≈ 6.67, and ratioY stays 10.
                if (valueType == "Ratio")
                {
                    if (canvasActualWidth <= canvasActualHeight)
                    {
                        panelWidth = canvasActualWidth / 10;
                        ratioY = (panelWidth / canvasActualHeight) * 100;
                    }
                    else
                    {
                        panelWidth = canvasActualHeight / 10;
                        ratioX = (panelWidth / canvasActualWidth) * 100;
                    }
                }
                else if (valueType == "Numerical")
                {
                    // In Numerical mode the corner cut is the given absolute size on both axes.
                    panelWidth = value;
                    ratioX = (value / canvasActualWidth) * 100;
                    ratioY = (value / canvasActualHeight) * 100;
                }

                BlockGridLeft.Width = panelWidth;
                BlockGridRight.Width = panelWidth;

                // This is an eight-point closed outline in 0–100 coordinates: a rectangle with its
                // four corners cut diagonally by ratioX horizontally and ratioY vertically.
                PathFigure pathFigure_Block1 = new PathFigure();
                pathFigure_Block1.IsClosed = true;

                pathFigure_Block1.StartPoint = new Point(0, ratioY);
                pathFigure_Block1.Segments.Add(new LineSegment(new Point(ratioX, 0), true));
                pathFigure_Block1.Segments.Add(new LineSegment(new Point(100 - ratioX, 0), true));
                pathFigure_Block1.Segments.Add(new LineSegment(new Point(100, ratioY), true));
                pathFigure_Block1.Segments.Add(new LineSegment(new Point(100, 100 - ratioY), true));
                pathFigure_Block1.Segments.Add(new LineSegment(new Point(100 - ratioX, 100), true));
                pathFigure_Block1.Segments.Add(new LineSegment(new Point(ratioX, 100), true));
                pathFigure_Block1.Segments.Add(new LineSegment(new Point(0, 100 - ratioY), true));

                pathGeometry_Block.Figures.Add(pathFigure_Block1);

                GripPath.Data = pathGeometry_Block;

                UpdateBackground();

                // The size may have changed, so the main window repositions the bubble.
                MainWindow.tempMainWindow.UpdateDialogBlockWindowLocation(0);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public void UpdateText(ContentItem contentItem)
        {
            try
            {
                // The bubble stays hidden on every early return or failure below; it is shown
                // again only at the end.
                Hide();

                if (string.IsNullOrEmpty(contentItem.Content))
                    return;

                // Widening to the maximum first lets the new text lay out without wrapping, so it
                // can be measured before the window shrinks to fit.
                Width = MaxWidth;
                Height = MaxHeight;

                // Content ending in .xaml is a document file: first tried as a full path, then
                // relative to the language-specific content folder. If neither exists, a warning
                // is logged and the bubble stays hidden.
                if (contentItem.Content.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                {
                    // 完整路徑檔案名
                    if (File.Exists(contentItem.Content))
                    {
                        LoadXMLFile(contentItem.Content);
                    }
                    else if (File.Exists(Path.Combine(Dir_DialogContent_Xaml, contentItem.Content)))
                    {
                        LoadXMLFile(Path.Combine(Dir_DialogContent_Xaml, contentItem.Content));
                    }
                    else
                    {
                        Logger.WriteLog(LogType.WARNING_LOG, "File not exist : {0}", contentItem.Content);
                        return;
                    }
                }
                else
                {
                    var textRange = new TextRange(this.TextBlockData.Document.ContentStart, this.TextBlockData.Document.ContentEnd);

                    // Plain text replaces the whole document, dropping any earlier XAML
                    // formatting.
                    textRange.Text = contentItem.Content;
                }

                if (contentItem.TextSetting == null)
                {
                    // A XAML document keeps its own fonts and colours and gets only the scaled
                    // default size; plain text also gets the current default font.
                    if (contentItem.Content.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase))
                        UpdateTextSetting(RichTextBox_Default_FontSize);
                    else
                        UpdateTextSetting(new DialogContentTextSetting(RichTextBox_FontFamily, RichTextBox_Default_FontSize));
                }
                else UpdateTextSetting(contentItem.TextSetting);

                UpdateTextBlockDataUI();
                Show();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public void UpdateTextBlockDataUI()
        {
            try
            {
                // Forcing layout first makes ActualWidth and ActualHeight reflect the new text
                // before the window is sized from them.
                TextBlockData.UpdateLayout();
                // Window height is the text plus the top icon row plus the vertical margins; width
                // is the text plus the horizontal margins.
                this.Height = TextBlockData.ActualHeight + TopIconGrid.ActualHeight + TextBlockMargin.Top + TextBlockMargin.Bottom;
                this.Width = TextBlockData.ActualWidth + TextBlockMargin.Left + TextBlockMargin.Right;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void LoadXMLFile(string filePath)
        {
            try
            {
                // The loaded XAML replaces the whole current document.
                if (File.Exists(filePath))
                {
                    var textRange = new TextRange(this.TextBlockData.Document.ContentStart, this.TextBlockData.Document.ContentEnd);
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        textRange.Load(fs, DataFormats.Xaml);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                // UpdateText then returns with the bubble hidden instead of showing the previous
                // document.
                throw;
            }
        }

        private void UpdateBackground()
        {
            try
            {
                double canvasActualHeight = this.Height - TopIconGrid.ActualHeight;

                // The thresholds are scaled. At a scale of 1, Scale is 1.15, so the levels are
                // 165.6 and 310.5; a canvas 200 high then gets the two-layer brush.
                if (canvasActualHeight < DialogBackground_Level1)
                {
                    GripPath_Background.Fill = (LinearGradientBrush)FindResource("DialogBackground_OneLayer");
                }
                else if (canvasActualHeight < DialogBackground_Level2)
                {
                    GripPath_Background.Fill = (LinearGradientBrush)FindResource("DialogBackground_TwoLayers");
                }
                else
                {
                    GripPath_Background.Fill = (LinearGradientBrush)FindResource("DialogBackground_ThreeLayers");
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public void UpdateFontFamily(string fontFamily)
        {
            try
            {
                RichTextBox_FontFamily = fontFamily;
                var textRange = new TextRange(this.TextBlockData.Document.ContentStart, this.TextBlockData.Document.ContentEnd);
                // The new font is applied to the whole current document, including XAML content
                // that had its own font.
                textRange.ApplyPropertyValue(TextElement.FontFamilyProperty, new FontFamily(RichTextBox_FontFamily));
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public void UpdateTextSetting(DialogContentTextSetting textSetting)
        {
            try
            {
                TextRange textblockdata = new TextRange(this.TextBlockData.Document.ContentStart, this.TextBlockData.Document.ContentEnd);
                textblockdata.ApplyPropertyValue(TextElement.FontFamilyProperty, new FontFamily(textSetting.FontFamily));
                // Font size is the only value passed through scaling. Family, style, weight and
                // foreground are applied as given.
                textblockdata.ApplyPropertyValue(TextElement.FontSizeProperty, GetScaledFontSize(textSetting.FontSize, Scale));
                textblockdata.ApplyPropertyValue(TextElement.FontStyleProperty, textSetting.FontStyle);
                textblockdata.ApplyPropertyValue(TextElement.FontWeightProperty, textSetting.FontWeight);
                textblockdata.ApplyPropertyValue(TextElement.ForegroundProperty, textSetting.Foreground);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public void UpdateTextSetting(double fontSize)
        {
            try
            {
                TextRange textblockdata = new TextRange(this.TextBlockData.Document.ContentStart, this.TextBlockData.Document.ContentEnd);
                textblockdata.ApplyPropertyValue(TextElement.FontSizeProperty, GetScaledFontSize(fontSize, Scale));
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public void UpdateScale(double scale)
        {
            try
            {
                // Every scaled size reads Scale, so it is set before the thresholds and margins
                // are recomputed; with scale 1 the margin becomes 23 on each side.
                Scale = ConvertScale(scale);

                DialogBackground_Level1 = DialogBackground_Default_Level1 * Scale;
                DialogBackground_Level2 = DialogBackground_Default_Level2 * Scale;

                TextBlockMargin = new Thickness(RichTextBox_Default_Margin.Left * Scale, RichTextBox_Default_Margin.Top * Scale, RichTextBox_Default_Margin.Right * Scale, RichTextBox_Default_Margin.Bottom * Scale);

                // Resizing to the new margins fires SizeChanged, which redraws the outline and
                // background.
                UpdateTextBlockDataUI();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private double GetScaledFontSize(double fontSize, double scale)
        {
            double defaultValue = RichTextBox_Default_FontSize;

            try
            {
                // For example, 18 at Scale 1.15 gives 20.7; a negative product is raised to 0.
                defaultValue = Math.Max(fontSize * scale, RichTextBox_Default_FontSize_min);
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return defaultValue;
        }

        private double ConvertScale(double scale)
        {
            double defaultValue = 1d;

            try
            {
                // Adds a fixed 0.15 to the incoming scale; for example, 1.0 becomes 1.15.
                defaultValue = scale + 0.15;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return defaultValue;
        }

        private string _Dir_DialogContent_Xaml = string.Empty;

        public string Dir_DialogContent_Xaml
        {
            get
            {
                // The folder is resolved on first use and cached. An empty result would be
                // resolved again on the next read.
                if (string.IsNullOrEmpty(_Dir_DialogContent_Xaml))
                {
                    _Dir_DialogContent_Xaml = GetDir_DialogContent_Xaml();
                }

                return _Dir_DialogContent_Xaml;
            }
        }

        private string GetDir_DialogContent_Xaml()
        {
            string dirContent = AppInfo.Dir_DialogContent_Xaml_Default;

            try
            {
                var dirCheck = "";
                var currentCulture = MultiLanguageHelper.CurrentCulture;
                // The culture name is matched only in all-lowercase or all-uppercase. A name such
                // as zh-CN picks the simplified Chinese folder, any other zh name the traditional
                // one, and everything else the English one.
                if (currentCulture.Contains("zh") || currentCulture.Contains("ZH"))
                {
                    if (currentCulture.Contains("cn") || currentCulture.Contains("CN"))
                        dirCheck = AppInfo.Dir_DialogContent_Xaml_zh_cn;
                    else
                        dirCheck = AppInfo.Dir_DialogContent_Xaml_zh_tw;
                }
                else
                {
                    dirCheck = AppInfo.Dir_DialogContent_Xaml_en;
                }

                // If the chosen language folder does not exist,
                // AppInfo.Dir_DialogContent_Xaml_Default is used instead.
                if (Directory.Exists(dirCheck))
                {
                    dirContent = dirCheck;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }

            return dirContent;
        }

        #endregion Method

        #region ClassPage

        /// <summary>
        /// One bar in the top icon row: a height, plus a one-character value derived from that
        /// height.
        /// </summary>
        public class TopIconListBoxItem : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            private void NotifyPropertyChanged(string propertyName = "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            private string _BinaryData = string.Empty;

            public string BinaryData
            {
                get => _BinaryData;
                set
                {
                    _BinaryData = value;
                    NotifyPropertyChanged("BinaryData");
                }
            }

            private double _RectangleHeight = 0;

            public double RectangleHeight
            {
                get => _RectangleHeight;
                set
                {
                    _RectangleHeight = value;
                    NotifyPropertyChanged("RectangleHeight");
                }
            }

            public TopIconListBoxItem(double rectangleHeight)
            {
                RectangleHeight = rectangleHeight;
                // The height is rounded to an integer, and its parity becomes "0" or "1". For
                // example, 5.7 rounds to 6 and gives "0", and 3.0 gives "1".
                BinaryData = (Convert.ToInt32(rectangleHeight) % 2).ToString();
            }
        }

        #endregion ClassPage
    }
}
