/*
 * Provides a debug window that previews mascot animations and exercises side features of the
 * running app. The constructor fills the character and background animation lists and subscribes
 * to fan speed and battery notifications when those helpers exist. It also builds the random
 * animation views, and Window_Closed later removes the same subscriptions. Clicking a list entry
 * turns the text before its first comma back into an enum value and plays it at once through the
 * shared character or background animation handler. Most buttons go through one Click handler that
 * branches on the button's Name, and every change goes into static helpers, so it affects the live
 * mascot directly.
 */
using FanSpeed;
using Mascot_TX.Properties;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Windows.UI.Notifications;
using static Mascot_TX.AnimationDebugWindow;
using System.ComponentModel;
using static Mascot_TX.MainWindowViewModel;
using System.Windows.Controls;
using System.Windows.Input;
using Windows.Data.Xml.Dom;

namespace Mascot_TX
{
    /// <summary>
    /// AnimationDebugWindow.xaml 的互動邏輯
    /// </summary>
    public partial class AnimationDebugWindow : Window
    {

        public AnimationDebugWindow()
        {
            try
            {
                InitializeComponent();

                // Passing false lists bare enum names without looking up frame data;
                // LoadAnimtionBTN later rebuilds both lists with frame counts.
                AddAnimationToList(false);

                
                // A panel is shown only when its data source exists. Window_Closed runs the same
                // null checks to unsubscribe, so each subscription made here must have a matching
                // removal there. Otherwise the long-lived notifier keeps a reference to this
                // window after it closes.
                if (MainWindowViewModelHelper.fanSpeedNotify != null)
                {
                    MainWindowViewModelHelper.fanSpeedNotify.FanSpeedChanged += FanSpeedChanged;
                    FanSpeed_StackPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    FanSpeed_StackPanel.Visibility = Visibility.Collapsed;
                }

                if (MainWindow.tempMainWindow.powerNotifyHelper != null)
                {
                    MainWindow.tempMainWindow.powerNotifyHelper.RemainingBatteryChanged += RemainingBatteryChanged;
                    BatteryPercentage_StackPanel.Visibility = Visibility.Visible;
                }
                else
                {
                    BatteryPercentage_StackPanel.Visibility = Visibility.Collapsed;
                }


                // Fills the verify text box and appends to Random_ListBox; ReloadBTN clears that
                // list before calling this again.
                TabItem_Init_Festival();
            }
            catch (Exception err)
            {
                // Any failure above is logged and swallowed, so the window can still open with
                // only some lists or panels filled in.
                Logger.log_error("Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }
        /// <summary>
        /// Sets the radio buttons from the global walk-around flag, so the window opens showing the
        /// live setting.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (SupportedModeHelper.isSupport_WalkAroundInteractive)
                {
                    WalkAround_Interactive_RB_On.IsChecked = true;
                }
                else
                {
                    WalkAround_Interactive_RB_Off.IsChecked = true;
                }
            }
            catch (Exception err)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", err.ToString());
            }
        }

        /// <summary>
        /// Shared by both animation list boxes, which are told apart by Name. ContainerFromElement
        /// walks up from the clicked visual to its ListBoxItem. A click on empty space or the
        /// scrollbar gives null, and nothing plays.
        /// </summary>
        private void AnimationListBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListBox listbox = sender as ListBox;
                ListBoxItem item = ItemsControl.ContainerFromElement(listbox, e.OriginalSource as DependencyObject) as ListBoxItem;

                if (item != null)
                {
                    if (listbox.Name == AnimationListBox.Name)
                    {
                        int hour = 0;
                        try
                        {
                            // Wraps the hour into a day, e.g. 25 gives 1. A negative
                            // entry stays negative, since -1 % 24 is -1. Text that fails to parse
                            // is logged and leaves 0.
                            hour = int.Parse(Hour_TextBox.Text) % 24;
                        }
                        catch (Exception err)
                        {
                            Logger.log_error("Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
                        }

                        // A repeat count that fails to parse is logged and stays 0.
                        int repeat = 0;
                        try
                        {
                            repeat = int.Parse(Repeat_TextBox.Text);
                        }
                        catch (Exception err)
                        {
                            Logger.log_error("Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
                        }

                        // An entry reads either "Walk" or "Walk, Frame : 12", depending on how the
                        // list was filled. The first piece of the comma split is the enum name in
                        // both cases. An unknown name makes Enum.Parse throw, and the outer catch
                        // logs it.
                        string tag = ((string)item.Content).Split(',')[0];
                        AnimationTag_Action ac = (AnimationTag_Action)Enum.Parse(typeof(AnimationTag_Action), tag);

                        // Only the character layer receives the parsed hour and repeat count.
                        EventParameter eventPar = new EventParameter
                        {
                            Repeat_Count = repeat,
                            AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, ac, hour)
                        };
                        MainWindowViewModelHelper.AnimationHandler_Character.UpdateAnimationImmediately(eventPar, false);
                    }
                    else if (listbox.Name == AnimationListBox_Background.Name)
                    {
                        string tag = ((string)item.Content).Split(',')[0];
                        AnimationTag_Background ac = (AnimationTag_Background)Enum.Parse(typeof(AnimationTag_Background), tag);

                        // Background groups are built without an hour, so the hour and repeat text
                        // boxes do not affect this list.
                        EventParameter eventPar = new EventParameter
                        {
                            AnimationGroupParameter = new AnimationGroup(AnimationLayer.Background, ac)
                        };

                        MainWindowViewModelHelper.AnimationHandler_Background.UpdateAnimationImmediately(eventPar, false);
                    }
                }
            }
            catch (Exception err)
            {
                Logger.log_error("Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }



        /// <summary>
        /// One handler serves all these buttons and picks its action by comparing the sender's Name
        /// with each named button.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = (Button)sender;
                if (btn.Name == AlarmSize_BTN.Name)
                {
                    // These defaults remain whenever parsing stops early. If the size parses but a
                    // shift does not, the parsed size is kept and the shifts that failed stay 0.
                    double percentage = 0.5;
                    double shift_l = 0;
                    double shift_t = 0;

                    try
                    {
                        percentage = double.Parse(AlarmSize_TextBox.Text) / 100;
                        // Entering 150 gives 1.5, which is clamped to 1, and entering 0 is raised
                        // to 0.01, so the scale stays within 1% to 100%.
                        percentage = MathExtension.Clamp(percentage, 0.01, 1);

                        shift_l = double.Parse(ShiftToLeft_TextBox.Text);
                        shift_t = double.Parse(ShiftToTop_TextBox.Text);
                    }
                    catch (Exception err)
                    {
                        Logger.log_error("Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
                    }

                    MainWindowViewModelHelper.Scale_Alarm = percentage;
                    // shift_l goes into the right margin and shift_t into the bottom margin, while
                    // the left and top margins stay 0.
                    MainWindow.tempMainWindow.AlarmIconGrid.Margin = new Thickness(0, 0, shift_l, shift_t);

                }
                else if (btn.Name == ShowToast_BTN.Name)
                {
                    ShowToast();
                }
                else if (btn.Name == ShowToastNotifyIcon_BTN.Name)
                {
                    NotifyIcon_ShowToast();
                }
                else if (btn.Name == MoveBTN.Name)
                {
                    // StartMove runs before any move field is parsed. If one of the parses below
                    // throws, the outer catch logs the error after the move has already been
                    // started.
                    MainWindowViewModelHelper.moveHelper.StartMove(WindowHelper.WindowPosition.Inside, MoveHelper.MoveType.Test);

                    // The arguments follow the constructor's positions: X, Y, frame delay, delay,
                    // then repeat count.
                    MoveParameters para1 = new MoveParameters
                        (int.Parse(Move_X_TextBox.Text),
                        int.Parse(Move_Y_TextBox.Text),
                        int.Parse(Move_FrameDelay_TextBox.Text),
                        int.Parse(Move_Delay_TextBox.Text),
                        int.Parse(Move_Repeat_TextBox.Text));

                    MainWindowViewModelHelper.moveHelper.UpdateDirection(para1, 0, true);
                }
                else if (btn.Name == RevertBTN.Name)
                {
                    // Negates both steps so the next Move goes the opposite way; for example, X 5
                    // and Y -3 become -5 and 3.
                    Move_X_TextBox.Text = (-int.Parse(Move_X_TextBox.Text)).ToString();
                    Move_Y_TextBox.Text = (-int.Parse(Move_Y_TextBox.Text)).ToString();
                }
                else if (btn.Name == ReloadBTN.Name)
                {
                    // Random_ListBox is cleared first because TabItem_Init_Festival only appends
                    // items.
                    Random_ListBox.Items.Clear();
                    TabItem_Init_Festival();
                }
                else if(btn.Name== LoadAnimtionBTN.Name)
                {
                    // Both lists are cleared because AddAnimationToList appends. Passing true
                    // makes it ask the animation library for each entry's frame count.
                    AnimationListBox.Items.Clear();
                    AnimationListBox_Background.Items.Clear();

                    AddAnimationToList(true);
                }
            }
            catch (Exception err)
            {
                Logger.log_error("Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }


        /// <summary>
        /// e.NewValue is expected to be a FanSpeed_NB; any other type fails the cast, which is
        /// logged. The time stamp shows when the last update arrived.
        /// </summary>
        public void FanSpeedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {

                FanSpeedTime.Text = DateTime.Now.ToString();
                FanSpeed_NB fanSpeed = (FanSpeed_NB)e.NewValue;

                CPU_Fan.Text = fanSpeed.CPU.ToString();
                GPU_Fan.Text = fanSpeed.GPU.ToString();
            }
            catch (Exception err)
            {
                Logger.log_error("Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// The new value must be a boxed int for this cast to succeed; otherwise the failure is
        /// logged and the display keeps its old value.
        /// </summary>
        public void RemainingBatteryChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                BatteryPercentageTime.Text = DateTime.Now.ToString();
                BatteryPercentage.Text = ((int)e.NewValue).ToString();
            }
            catch (Exception err)
            {
                Logger.log_error("Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Removes the handlers added in the constructor, using the same null checks on the same
        /// static sources.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                if (MainWindowViewModelHelper.fanSpeedNotify != null)
                {
                    MainWindowViewModelHelper.fanSpeedNotify.FanSpeedChanged -= FanSpeedChanged;
                }
                if (MainWindow.tempMainWindow.powerNotifyHelper != null)
                {
                    MainWindow.tempMainWindow.powerNotifyHelper.RemainingBatteryChanged -= RemainingBatteryChanged;
                }
            }
            catch (Exception err)
            {
                Logger.log_error("Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
            }

        }

        /// <summary>
        /// Fills the two list boxes from the enum values, skipping Minimized for the character
        /// layer. The text before the first comma is always the enum name, which the click handler
        /// depends on. If an exception occurs partway, the lists keep the entries added before it.
        /// </summary>
        private void AddAnimationToList(bool isShowFrameCount)
        {
           try
            {
                foreach (object value in Enum.GetValues(typeof(AnimationTag_Action)))
                {
                    if ((AnimationTag_Action)value == AnimationTag_Action.Minimized)
                    {
                        continue;
                    }
                    if (isShowFrameCount)
                    {
                        // Wraps the tag in a combined-data object with hour 0 and lets the library
                        // fill it in, so the frame count shown is for hour 0.
                        Animation_CombinedData itemGroup = new Animation_CombinedData(new EventParameter
                        {
                            AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, (AnimationTag_Action)value, 0)
                        });
                        itemGroup = MainWindowViewModelHelper.AnimationLibraryHandler.GetAnimation_Combined(itemGroup);

                        AnimationListBox.Items.Add(string.Format("{0}, Frame : {1}", value.ToString(), itemGroup.Frames.Count()));
                    }
                    else
                    {
                        AnimationListBox.Items.Add(value.ToString());
                    }
                }

                // Unlike the character loop, every background value is listed.
                foreach (object value in Enum.GetValues(typeof(AnimationTag_Background)))
                {
                    if (isShowFrameCount)
                    {
                        Animation_CombinedData itemGroup = new Animation_CombinedData(new EventParameter
                        {
                            AnimationGroupParameter = new AnimationGroup(AnimationLayer.Background, (AnimationTag_Background)value)
                        });
                        itemGroup = MainWindowViewModelHelper.AnimationLibraryHandler.GetAnimation_Combined(itemGroup);

                        AnimationListBox_Background.Items.Add(string.Format("{0}, Frame : {1}", value.ToString(), itemGroup.Frames.Count()));
                    }
                    else
                    {
                        AnimationListBox_Background.Items.Add(value.ToString());
                    }
                }
            }
            catch (Exception err)
            {
                Logger.log_error("Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Builds a Windows toast from the ToastImageAndText02 template, which has one image and
        /// two text slots. Slot 0 gets the title and slot 1 gets the message. An empty actions
        /// element is appended to the root before the toast is shown.
        /// </summary>
        private void ShowToast()
        {
            try
            {
                #region Create message

                string title = Toast_Title.Text;
                string message = Toast_Message.Text;

                var template = ToastNotificationManager.GetTemplateContent(ToastTemplateType.ToastImageAndText02);
                string path = AppInfo.Path_RootIcon;

                var imageElements = template.GetElementsByTagName("image");
                imageElements[0].Attributes.GetNamedItem("src").NodeValue = path;
                var actions = template.CreateElement("actions");
                template.DocumentElement.AppendChild(actions);

                var toastTextElements = template.GetElementsByTagName("text");
                toastTextElements[0].AppendChild(template.CreateTextNode(title));
                toastTextElements[1].AppendChild(template.CreateTextNode(message));

                ToastNotification TempNotification = new ToastNotification(template);


                // Handlers are attached before Show so that whatever happens to this toast is
                // reported in Toast_Status.
                TempNotification.Activated += ToastActivated;
                TempNotification.Dismissed += ToastDismissed;
                TempNotification.Failed += ToastFailed;

                // The notifier comes from the Community Toolkit compat manager rather than from
                // ToastNotificationManager directly.
                var toastNotifier = ToastNotificationManagerCompat.CreateToastNotifier();
                toastNotifier.Show(TempNotification);

                #endregion
            }
            catch (Exception err)
            {
                Logger.log_error($", Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
            }

        }

        /// <summary>
        /// Toast events may be raised off the UI thread, so Dispatcher.Invoke runs the TextBlock
        /// update on the window's own thread. The same applies to the two handlers below.
        /// </summary>
        private void ToastFailed(ToastNotification sender, ToastFailedEventArgs args)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                Toast_Status.Text = "Status : Failed";
            }));
        }

        private void ToastDismissed(ToastNotification sender, ToastDismissedEventArgs args)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                Toast_Status.Text = "Status : Dismissed";
            }));
        }

        private void ToastActivated(ToastNotification sender, object args)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                Toast_Status.Text = "Status : Activated";
            }));
        }

        /// <summary>
        /// Shows a balloon tip on the tray icon for 3000 ms. Its icon comes from whichever radio
        /// button's content text names a ToolTipIcon member.
        /// </summary>
        private void NotifyIcon_ShowToast()
        {
            try
            {
                #region Create message

                string title = NotifyIconToast_Title.Text;
                string message = NotifyIconToast_Message.Text;
                int timeout = 3000;

                List<System.Windows.Controls.RadioButton> list = new List<System.Windows.Controls.RadioButton>();
                list.Add(NotifyIconRadioButton_1);
                list.Add(NotifyIconRadioButton_2);
                list.Add(NotifyIconRadioButton_3);
                list.Add(NotifyIconRadioButton_4);

                System.Windows.Forms.ToolTipIcon icons = System.Windows.Forms.ToolTipIcon.None;
                // Each checked button overwrites icons, so the last checked one in list order
                // wins. A null IsChecked counts as checked.
                foreach (System.Windows.Controls.RadioButton btn in list)
                {
                    if (btn.IsChecked ?? true)
                    {
                        icons = (System.Windows.Forms.ToolTipIcon)Enum.Parse(typeof(System.Windows.Forms.ToolTipIcon), btn.Content.ToString());
                    }
                }

                // Each call adds one more subscription of each handler. The Clicked and Closed
                // handlers each remove one subscription of each.
                MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.BalloonTipShown += BalloonTipShown;
                MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.BalloonTipClicked += BalloonTipClicked;
                MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.BalloonTipClosed += BalloonTipClosed;

                // The title is appended to the tray tooltip text. The Clicked and Closed handlers
                // reset that text to the String_Appname resource.
                MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.Text += title;
                MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.ShowBalloonTip(timeout, title, message, icons);
                #endregion
            }
            catch (Exception err)
            {
                Logger.log_error(", Error : " + err.ToString(), 0, MethodBase.GetCurrentMethod());
            }

        }

        private void BalloonTipShown(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                NotifyIconToast_Status.Text = "Status : Shown";
            }));
        }

        private void BalloonTipClicked(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                NotifyIconToast_Status.Text = "Status : Clicked";
            }));

            // Restores the tooltip text from the String_Appname resource, looked up through
            // MainWindow.tempWindow, then detaches all three balloon handlers.
            MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.Text = MainWindow.tempWindow.FindResource("String_Appname").ToString();
            MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.BalloonTipShown -= BalloonTipShown;
            MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.BalloonTipClicked -= BalloonTipClicked;
            MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.BalloonTipClosed -= BalloonTipClosed;

        }

        private void BalloonTipClosed(object sender, EventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                NotifyIconToast_Status.Text = "Status : Closed";
            }));

            // Same cleanup as in BalloonTipClicked, so the tooltip is reset whether the balloon is
            // clicked or closes.
            MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.Text = MainWindow.tempWindow.FindResource("String_Appname").ToString();
            MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.BalloonTipShown -= BalloonTipShown;
            MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.BalloonTipClicked -= BalloonTipClicked;
            MainWindow.tempMainWindow.myNotifyIconHelper.nIcon.BalloonTipClosed -= BalloonTipClosed;
        }

        /// <summary>
        /// Only the button that is now checked writes the global flag, so unchecking the other
        /// button has no effect. A null IsChecked is treated as checked.
        /// </summary>
        private void WalkAround_Interactive_RB_Checked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.RadioButton btn = (System.Windows.Controls.RadioButton)sender;

            if (btn.Name == WalkAround_Interactive_RB_On.Name)
            {
                if (btn.IsChecked ?? true)
                {
                    SupportedModeHelper.isSupport_WalkAroundInteractive = true;
                }
            }
            else if (btn.Name == WalkAround_Interactive_RB_Off.Name)
            {
                if (btn.IsChecked ?? true)
                {
                    SupportedModeHelper.isSupport_WalkAroundInteractive = false;
                }
            }
        }

        /// <summary>
        /// Lists only the items whose ContentList is empty, one tab-indented line each. ActionPar
        /// is added only when it is not blank. For example, Action Wave with an empty ActionPar
        /// gives "\tAnimation Tag : Wave\n". If an exception occurs, the text built so far is
        /// returned.
        /// </summary>
        private string UpdateMessage_RandomAnimationList(List<DialogContentItem> list)
        {
            string message = "";
            try
            {
                foreach (DialogContentItem item in list)
                {
                    if(item.ContentList.Count == 0)
                    {
                        if(string.IsNullOrWhiteSpace(item.ActionPar))
                        {
                            message += $"\tAnimation Tag : {item.Action}\n";
                        }
                        else
                        {
                            message += $"\tAnimation Tag : {item.Action}, ActionPar : {item.ActionPar}\n";
                        }
                        
                    }
                }
            }
            catch (Exception err)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", err.ToString());
            }
            return message;
        }

        /// <summary>
        /// Random_ListBox items are CustomizeAnimationItem_TabItem objects, which derive from
        /// DialogContentItem. They are handed straight to the character handler, with no parsing.
        /// </summary>
        private void RandomListBox_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                ListBox listbox = sender as ListBox;
                ListBoxItem item = ItemsControl.ContainerFromElement(listbox, e.OriginalSource as DependencyObject) as ListBoxItem;

                if (item != null)
                {
                    CustomizeAnimationItem_TabItem obj = (CustomizeAnimationItem_TabItem)item.Content;
                    MainWindowViewModelHelper.AnimationHandler_Character.UpdateAnimationImmediately(obj, false);
                }
            }
            catch (Exception err)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", err.ToString());
            }

        }

        /// <summary>
        /// The verify text is computed first and the list box is filled second. Each step logs its
        /// own failures, so one can succeed without the other.
        /// </summary>
        private void TabItem_Init_Festival()
        {
            try
            {
                RandomAnimation_Verify_TextBox.Text = GetResult_RandomAnimation_Verify();
                GetAllRandomAnimation();
            }
            catch (Exception err)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", err.ToString());
            }

        }


        /// <summary>
        /// Merges the Sit, Stand and WalkAround lists into a single list, starting from WalkAround
        /// and then adding Stand entries, then Sit entries. An entry is added when no collected
        /// entry has the same Action and ActionPar. It is also added when it has content and its
        /// first content text matches no collected entry's first content. For example, a Stand item
        /// with the same Action and ActionPar as a WalkAround item, but with different first
        /// content, is still added. list3 grows as the loops run, so Sit entries are also compared
        /// against Stand entries that were already added.
        /// </summary>
        private void GetAllRandomAnimation()
        {
            try
            {
                List<DialogContentItem> list1 = RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.Sit, true);
                List<DialogContentItem> list2 = RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.Stand, true);
                List<DialogContentItem> list3 = RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.WalkAround, true);

                foreach (DialogContentItem animation in list2)
                {
                    if (!list3.Any(x => x.Action == animation.Action && x.ActionPar == animation.ActionPar) ||
                        (animation.ContentList.Count > 0 && !list3.Any(x => x.ContentList.Count > 0 && x.ContentList[0].Content == animation.ContentList[0].Content)))
                    {
                        list3.Add(animation);
                    }
                }
                foreach (DialogContentItem animation in list1)
                {
                    if (!list3.Any(x => x.Action == animation.Action && x.ActionPar == animation.ActionPar) ||
                        (animation.ContentList.Count > 0 && !list3.Any(x => x.ContentList.Count > 0 && x.ContentList[0].Content == animation.ContentList[0].Content)))
                    {
                        list3.Add(animation);
                    }
                }
                // Each merged item is wrapped so the list can bind to its UI properties.
                foreach (DialogContentItem item in list3)
                {
                    Random_ListBox.Items.Add(new CustomizeAnimationItem_TabItem(item));
                }



            }
            catch (Exception err)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", err.ToString());
            }

        }

        /// <summary>
        /// Builds a report of the Sit, Stand and WalkAround lists, first with false ("Date
        /// filtered") and then with true ("Without Date filtered"). Each list is fetched again from
        /// RandomAnimationHelper, and only content-free items appear, as
        /// UpdateMessage_RandomAnimationList decides. If an exception occurs, an empty string is
        /// returned.
        /// </summary>
        private string GetResult_RandomAnimation_Verify()
        {
            string message = "";

            try
            {
                message = string.Format("") +
                    string.Format("Date filtered\n") +
                    string.Format("List : Sit\n") + UpdateMessage_RandomAnimationList(RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.Sit, false)) +
                    string.Format("List : Stand\n") + UpdateMessage_RandomAnimationList(RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.Stand, false)) +
                    string.Format("List : WalkAround\n") + UpdateMessage_RandomAnimationList(RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.WalkAround, false)) +
                    string.Format("\nWithout Date filtered\n") +
                    string.Format("List : Sit\n") + UpdateMessage_RandomAnimationList(RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.Sit, true)) +
                    string.Format("List : Stand\n") + UpdateMessage_RandomAnimationList(RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.Stand, true)) +
                    string.Format("List : WalkAround\n") + UpdateMessage_RandomAnimationList(RandomAnimationHelper.GetRandomAnimationList(AnimationTag_CurrentPosture.WalkAround, true));
            }
            catch (Exception err)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", err.ToString());
            }
            return message;
        }

        /// <summary>
        /// A copy of an animation item that adds change-notifying properties for display. The
        /// constructor copies the source's properties and fields into this object, then sets the
        /// three _UI values from the copied Action and ActionPar and from the first ContentList
        /// entry. When ContentList is empty, ContentList_UI stays null. Changing a _UI property
        /// does not write back to Action, ActionPar or ContentList.
        /// </summary>
        public class CustomizeAnimationItem_TabItem : DialogContentItem, INotifyPropertyChanged
        {
            public CustomizeAnimationItem_TabItem(CustomizeAnimationItem item)
            {
                ClassDeepCopy.SynchronizationProperties(item, this);
                ClassDeepCopy.SynchronizationFields(item, this);

                Action_UI = Action;
                ActionPar_UI = ActionPar;
                if (ContentList.Count > 0)
                {
                    ContentList_UI = ContentList[0].Content;
                }

            }

            //For listerner message update
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raises PropertyChanged with the given name only when a listener is attached; with no
            /// subscribers it does nothing.
            /// </summary>
            private void NotifyPropertyChanged(String propertyName = "")
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private AnimationTag_Action _Action_UI;
            /// <summary>
            /// Like the other two _UI properties, this setter raises PropertyChanged only when the
            /// value actually changes, so assigning the same value again sends no notification.
            /// </summary>
            public AnimationTag_Action Action_UI
            {
                get { return _Action_UI; }
                set
                {
                    if (_Action_UI != value)
                    {
                        _Action_UI = value;
                        NotifyPropertyChanged("Action_UI");
                    }
                }
            }

            private string _ActionPar_UI;
            public string ActionPar_UI
            {
                get { return _ActionPar_UI; }
                set
                {
                    if (_ActionPar_UI != value)
                    {
                        _ActionPar_UI = value;
                        NotifyPropertyChanged("ActionPar_UI");
                    }
                }
            }

            private string _ContentList_UI;
            public string ContentList_UI
            {
                get { return _ContentList_UI; }
                set
                {
                    if (_ContentList_UI != value)
                    {
                        _ContentList_UI = value;
                        NotifyPropertyChanged("ContentList_UI");
                    }
                }
            }
        }
    }
}
