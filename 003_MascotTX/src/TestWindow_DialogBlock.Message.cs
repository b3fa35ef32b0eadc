/*
 * Runs the dialog test window, which can be dragged with the mouse. On OK, it turns the typed
 * message and period into one dialog item and has the character animation handler show it at once.
 * Errors are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Mascot_TX {
    /// <summary>
    /// TestWindow_DialogBlock.xaml 的互動邏輯
    /// </summary>
    public partial class TestWindow_DialogBlock : Window {
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            try {
                // DragMove throws when the left button is not held, for example on a right-click,
                // so the call is guarded and the exception only logged.
                this.DragMove();
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Button_Click_Message(object sender, RoutedEventArgs e) {
            try {
                if (sender is Button btn) {
                    if (btn.Name.Equals("Button_OK")) {
                        DialogContentItem contentItem = new DialogContentItem();
                        string message = string.Empty;
                        if (TextBox_Message.Text.Equals("debug", System.StringComparison.OrdinalIgnoreCase)) {
                            try {
                                // Each "{" becomes "{{ ", a doubled brace plus a space, so "a{b"
                                // is stored as "a{{ b".
                                message = TextBox_Message.Text.Replace("{","{{ ");
                            } catch(Exception ex) {
                                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
                            }
                        } else {
                            message = TextBox_Message.Text.Replace("{", "{{ ");
                        }

                        int period = 0;

                        // If the box is empty or not a number, TryParse leaves period at 0, while
                        // "1500" gives 1500.
                        int.TryParse(TextBox_Period.Text, out period);
                        contentItem = new DialogContentItem(AnimationTag_Action.Stand, AnimationLayer.Character, 0, period) {
                            ContentList = new List<ContentItem> { new ContentItem(message) }
                        };

                        MainWindow.tempWindow.Activate();
                        // If this update throws, the outer catch logs it and Close is skipped, so
                        // the window stays open.
                        MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.UpdateAnimationImmediately(contentItem, false);
                        this.Close();
                    } else if (btn.Name.Equals("Button_Cancel")) {
                        this.Close();
                    }
                }
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }
    }
}
