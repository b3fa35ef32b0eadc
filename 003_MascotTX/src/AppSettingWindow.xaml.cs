/*
 * Lets the user pick a display font and a character scaling mode for the mascot, storing each
 * choice in the shared MainWindowViewModel.MainWindowViewModelHelper state and applying it right
 * away to the main window and, if it exists, the dialog bubble window. The constructor fills the
 * font list before any selection is handled. Closing only hides the window, so the same instance
 * and its selections stay alive for reuse.
 */
namespace Mascot_TX
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class AppSettingWindow : Window
    {
        public AppSettingWindow()
        {
            try
            {
                // InitializeComponent must run first, because InitComboBox fills
                // ComboBox_FontFamily, which it creates.
                InitializeComponent();
                InitComboBox();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void ComboBox_FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // AddedItems[0] throws when a selection is cleared and nothing is added; the catch
                // below logs that and leaves the stored font unchanged.
                var selectedFontFamily = e.AddedItems[0] as FontFamily;
                MainWindowViewModel.MainWindowViewModelHelper.FontFamily = selectedFontFamily.Source;

                // The bubble window may not exist yet; in that case only the stored name changes.
                if (MainWindowViewModel.MainWindowViewModelHelper.dialogBlockWindow != null)
                {
                    MainWindowViewModel.MainWindowViewModelHelper.dialogBlockWindow.UpdateFontFamily(selectedFontFamily.Source);
                    // The bubble is resized after the font change because glyph widths change the
                    // text's measured size.
                    MainWindowViewModel.MainWindowViewModelHelper.dialogBlockWindow.UpdateTextBlockDataUI();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void ComboBox_ScaleMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var selectedContent = ((ComboBoxItem)e.AddedItems[0]).Content;
                if (selectedContent != null)
                {
                    switch (selectedContent as string)
                    {
                        // Each mode chooses a data template for the character layer; Default and
                        // BitmapScaleMode share a template and differ only in the bitmap scaling
                        // quality.
                        case "Default":
                            MainWindow.tempMainWindow.Layer_Character.ItemTemplate = (DataTemplate)MainWindow.tempMainWindow.Resources["AnimationFrame_DataTemplate_Character"];
                            MainWindowViewModel.MainWindowViewModelHelper.BitmapScalingMode_Layer = BitmapScalingMode.LowQuality;
                            break;

                        case "Converter":
                            // Converter swaps only the template and keeps whatever
                            // BitmapScalingMode_Layer was set before.
                            MainWindow.tempMainWindow.Layer_Character.ItemTemplate = (DataTemplate)MainWindow.tempMainWindow.Resources["AnimationFrame_DataTemplate_Character_Converter"];
                            break;

                        case "BitmapScaleMode":
                            MainWindow.tempMainWindow.Layer_Character.ItemTemplate = (DataTemplate)MainWindow.tempMainWindow.Resources["AnimationFrame_DataTemplate_Character"];
                            MainWindowViewModel.MainWindowViewModelHelper.BitmapScalingMode_Layer = BitmapScalingMode.HighQuality;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // Cancelling the close and hiding keeps the window instance usable, so it can be
                // shown again later.
                e.Cancel = true;
                Hide();
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void InitComboBox()
        {
            try
            {
                // Selection order: the font saved in the helper if it is installed, otherwise
                // AppInfo.DefaultFontFamily if it is installed, otherwise nothing is selected.
                FontFamily defaultFont = null;

                foreach (var font in Fonts.SystemFontFamilies)
                {
                    ComboBox_FontFamily.Items.Add(font);
                    if (font.Source == MainWindowViewModel.MainWindowViewModelHelper.FontFamily)
                        ComboBox_FontFamily.SelectedItem = font;

                    if (font.Source == AppInfo.DefaultFontFamily)
                        defaultFont = font;
                }

                // The default applies only when no installed font matched the saved name.
                if (ComboBox_FontFamily.SelectedItem == null && defaultFont != null)
                    ComboBox_FontFamily.SelectedItem = defaultFont;
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
    }
}
