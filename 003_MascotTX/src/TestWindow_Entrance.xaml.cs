/*
 * Gates the test tools behind a code typed into a text box. The text is hashed with SHA-256, and
 * if its lowercase hex digest matches a stored constant, character walking is turned off and the
 * dialog test window opens. Any other non-blank text is shown at once as a character dialog line,
 * with "debug" swapped for a fixed message. The window closes after either path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Mascot_TX {
    /// <summary>
    /// TestWindow_Entrance.xaml 的互動邏輯
    /// </summary>
    public partial class TestWindow_Entrance : Window {
        /// <summary>
        /// Lowercase hex SHA-256 digest, matched ordinally and case-sensitively against the
        /// ComputeSha256Hash output.
        /// </summary>
        internal const string DialogEditWindow = "cf4c209c251f0781aa57dbe8667001df7d74cfaed236fa4cd50fff0446f27ec9";

        public TestWindow_Entrance() {
            InitializeComponent();
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            try {
                this.DragMove();
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            try {
                if (sender is Button btn) {
                    if (btn.Name.Equals("Button_OK")) {
                        string text = TextBox_DebugCode.Text;
                        if (ComputeSha256Hash(text).Equals(DialogEditWindow, StringComparison.Ordinal)) {
                            // Walking is switched off both through the main window and on the
                            // view-model flag. The test window then opens non-modally through
                            // Show, so this window can close right after.
                            MainWindow.tempMainWindow.SetWalkAroundOnOff(false);
                            MainWindowViewModel.MainWindowViewModelHelper.isWalkAround = false;
                            TestWindow_DialogBlock dialog = new TestWindow_DialogBlock();
                            dialog.Show();
                        } else {
                            DialogContentItem contentItem = new DialogContentItem();
                            string message = string.Empty;
                            // Matched case-insensitively, so "DEBUG" also gives the message built
                            // from the String_Appname resource.
                            if (text.Equals("debug", StringComparison.OrdinalIgnoreCase)) {
                                message = $"{MainWindow.tempWindow.FindResource("String_Appname").ToString()} 很棒!不需要debug!!!";
                            } else {
                                message = text;
                            }

                            // Blank or whitespace-only text shows nothing. Unlike the test
                            // window's editable period, this item always has period 0.
                            if (!string.IsNullOrWhiteSpace(message)) {
                                contentItem = new DialogContentItem(AnimationTag_Action.Stand, AnimationLayer.Character, 0, 0) {
                                    ContentList = new List<ContentItem> { new ContentItem(message) }
                                };

                                MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.UpdateAnimationImmediately(contentItem, false);
                            }
                        }
                        // Reached on both branches, but an exception above skips it and leaves the
                        // window open after logging.
                        this.Close();
                    } else if (btn.Name.Equals("Button_Cancel")) {
                        this.Close();
                    }
                }
            } catch (Exception ex) {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
            }
        }

        public string ComputeSha256Hash(string rawData) {
            // Create a SHA256   
            using (System.Security.Cryptography.SHA256 sha256Hash = System.Security.Cryptography.SHA256.Create()) {
                // ComputeHash - returns byte array  
                byte[] bytes = sha256Hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(rawData));

                // Convert byte array to a string   
                StringBuilder builder = new StringBuilder();
                // SHA-256 yields 32 bytes, each written as two lowercase hex digits, so the result
                // is always 64 characters; byte 0x0A becomes "0a".
                for (int i = 0; i < bytes.Length; i++) {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
