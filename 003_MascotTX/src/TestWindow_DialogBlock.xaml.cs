/*
 * Times up to three text captions against a character animation and builds them into a dialog
 * script. Choosing an animation shows it at once, loads its frame list and sets the play count
 * back to one. The play count multiplies the image count, and any recount rebuilds every caption's
 * start and end lists and clears their ranges. Each caption slot groups two frame lists, a range
 * label and a text box, and edits keep a slot's end at or after its start. Test plays the built
 * script, Save writes it as JSON after an overlap check, and F1 loads such a file back into the
 * controls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;

namespace Mascot_TX
{
    /// <summary>
    /// Interaction logic for TestWindow_DialogBlock.xaml
    /// </summary>
    public partial class TestWindow_DialogBlock : Window
    {
        /// <summary>
        /// Frame list of the chosen animation. It is null until an animation is picked in
        /// ComboBox_AnimationList, and every image count, delay sum and frame label reads from it.
        /// </summary>
        private Animation_CombinedData CurrentAnimationFrameList = null;
        /// <summary>
        /// The three caption slots in on-screen order. Index 0, 1 and 2 hold Dialog1, Dialog2 and
        /// Dialog3, and this order becomes the order of the script's content list.
        /// </summary>
        private List<TextContentBlockGroup> DialogList = null;

        /// <summary>
        /// How many times the animation plays, from 1 to 10. Only UpdateRepeatTimeData sets it, and
        /// GetTotalImages multiplies it into the image count.
        /// </summary>
        private int PlayTimes = 1;

        public TestWindow_DialogBlock()
        {
            // InitializeComponent creates the named controls, so it must run before Init copies
            // them into the slot groups.
            InitializeComponent();

            // 初始化
            Init();

            // 初始化播放次數下拉式選單
            for (int i = 1; i <= 10; i++)
            {
                // The items are boxed ints 1 to 10, which the selection handler reads back with an
                // int cast. Item 0 is the value 1 that UpdateTestWindowData falls back to.
                ComboBox_PlayTimes.Items.Add(i);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // 初始化動畫選擇下拉式選單
                foreach (var p in Enum.GetValues(typeof(AnimationTag_Action)))
                {
                    // Minimized is left out of the choices. The names added here are parsed back
                    // to the enum when an animation is chosen and when a script is built.
                    if ((AnimationTag_Action)p != AnimationTag_Action.Minimized)
                    {
                        ComboBox_AnimationList.Items.Add(p.ToString());
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox comboBox = sender as ComboBox;
                // One handler serves every combo box and picks its branch by the sender's Name.
                if (comboBox.Name.Equals("ComboBox_AnimationList"))
                {
                    // AddedItems[0] is the newly chosen name. When a selection is cleared the
                    // collection is empty, so the index throws and the catch logs it.
                    string action = e.AddedItems[0] as string;
                    AnimationTag_Action action_EN = (AnimationTag_Action)Enum.Parse(typeof(AnimationTag_Action), action);

                    // 組合事件參數
                    EventParameter eventParameter = new EventParameter();
                    eventParameter.AnimationGroupParameter = new AnimationGroup(AnimationLayer.Character, action_EN);

                    // 更新動畫，將動畫切換成選擇的動畫
                    MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.UpdateAnimationImmediately(eventParameter, false);

                    // The same event parameter is wrapped to look up the combined frame data. That
                    // data replaces CurrentAnimationFrameList before UpdateTestWindowData resets
                    // the play count and the caption lists.
                    Animation_CombinedData animationFile = new Animation_CombinedData(eventParameter);
                    this.CurrentAnimationFrameList = MainWindowViewModel.MainWindowViewModelHelper.AnimationLibraryHandler.GetAnimation_Combined(animationFile);

                    UpdateTestWindowData(this.CurrentAnimationFrameList);
                }
                else if (comboBox.Name.Equals("ComboBox_PlayTimes"))
                {
                    // The items are boxed ints, so the cast unboxes them directly.
                    int repeatTimes = (int)e.AddedItems[0];

                    UpdateRepeatTimeData(repeatTimes);
                }
                else if (comboBox.Name.Equals("ComboBox_Dialog1_StartFrame") ||
                    comboBox.Name.Equals("ComboBox_Dialog1_EndFrame"))
                {
                    // 更新第一段文字的數據
                    TextContentBlockGroup dialog = DialogList[0];

                    // A slot's start list and end list both land here, so a change to either one
                    // re-checks the pair. The DialogList index matches the number in the control
                    // name.
                    UpdateTextContentBlock(dialog);
                }
                else if (comboBox.Name.Equals("ComboBox_Dialog2_StartFrame") ||
                    comboBox.Name.Equals("ComboBox_Dialog2_EndFrame"))
                {
                    // 更新第二段文字的數據
                    TextContentBlockGroup dialog = DialogList[1];

                    UpdateTextContentBlock(dialog);
                }
                else if (comboBox.Name.Equals("ComboBox_Dialog3_StartFrame") ||
                    comboBox.Name.Equals("ComboBox_Dialog3_EndFrame"))
                {
                    // 更新第三段文字的數據
                    TextContentBlockGroup dialog = DialogList[2];

                    UpdateTextContentBlock(dialog);
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button button = sender as Button;

                // 取得設定好的動對話劇本
                DialogContentItem dialogContentItem = GenerateDialogContentItem();
                // The script is built before either button's branch runs. A null result ends the
                // click, and nothing is played or saved.
                if (dialogContentItem == null)
                {
                    return;
                }

                // Test plays the script only when CheckTheDialogData finds the captions in order
                // and not overlapping.
                if (button.Name.Equals("Test"))
                {
                    // 檢查對話劇本是否有問題
                    if (CheckTheDialogData(dialogContentItem) == true)
                    {
                        // 立刻播放動對話劇本
                        MainWindowViewModel.MainWindowViewModelHelper.AnimationHandler_Character.UpdateAnimationImmediately(dialogContentItem, false);
                    }
                }
                else if (button.Name.Equals("Save"))
                {
                    // 檢查對話劇本是否有問題
                    if (CheckTheDialogData(dialogContentItem) == true)
                    {
                        // 建立 SaveFileDialog
                        Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

                        // The save dialog proposes the action name as the file name. The JSON
                        // written here can be loaded back with F1.
                        dlg.FileName = dialogContentItem.Action.ToString();
                        dlg.DefaultExt = ".json";
                        dlg.Filter = "json (.json)|*.json";

                        Nullable<bool> result = dlg.ShowDialog();

                        // Process save file dialog box results
                        if (result == true)
                        {
                            JsonHelper.WriteDialogContentItem(dialogContentItem, System.IO.Path.Combine(dlg.FileName));
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                Key key = e.Key;
                // F1 opens a script file and pushes its values back into the controls.
                if (key == Key.F1)
                {
                    // 建立 OpenFileDialog
                    Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

                    dlg.DefaultExt = ".json";
                    dlg.Filter = "json (.json)|*.json";

                    Nullable<bool> result = dlg.ShowDialog();

                    // Process open file dialog box results
                    if (result == true)
                    {
                        var json = File.ReadAllText(System.IO.Path.Combine(dlg.FileName));
                        var tempData = JsonConvert.DeserializeObject<DialogContentItem>(json);

                        // The steps run in a fixed order because each earlier one resets what
                        // follows. The animation choice resets the play count, and the play count
                        // resets the caption ranges, so the ranges must be loaded last.
                        // Repeat_Count_Max + 1 undoes the PlayTimes - 1 stored by
                        // GenerateDialogContentItem.
                        if (tempData != null)
                        {
                            // 更新動畫選擇下拉式選單
                            var action = ComboBox_AnimationList.Items.OfType<string>().FirstOrDefault(p => p == tempData.Action.ToString());
                            // Setting the selected animation raises SelectionChanged. That reloads
                            // the frames, sets the play count back to 1 and clears all caption
                            // ranges. An action name that is not in the list gives null and clears
                            // the selection.
                            this.ComboBox_AnimationList.SelectedItem = action;

                            // 更新播放次數下拉式選單
                            this.ComboBox_PlayTimes.SelectedItem = tempData.Repeat_Count_Max + 1;

                            // 更新對話框中的數據
                            foreach (var tempContentItem in tempData.ContentList)
                            {
                                // IndexOf gives each content item's position. The first three
                                // items fill Dialog1 to Dialog3, and any further items are
                                // dropped.
                                int index = tempData.ContentList.IndexOf(tempContentItem);
                                if (index < this.DialogList.Count())
                                {
                                    LoadTextContentBlock(tempContentItem, this.DialogList[index]);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        private void ComboBox_DropDownClosed(object sender, System.EventArgs e)
        {
        }

        private void Init()
        {
            try
            {
                // Each block copies one slot's named markup controls into a TextContentBlockGroup.
                // The braces only scope each dialog variable.
                this.DialogList = new List<TextContentBlockGroup>();

                {
                    TextContentBlockGroup dialog = new TextContentBlockGroup();
                    dialog.ComboBox_FrameStart = this.ComboBox_Dialog1_StartFrame;
                    dialog.ComboBox_FrameEnd = this.ComboBox_Dialog1_EndFrame;
                    dialog.TextBlock_Comment = this.TextBlock_Dialog1_Comment;
                    dialog.TextBox_DialogContent = this.TextBox_Dialog1;
                    this.DialogList.Add(dialog);
                }

                {
                    TextContentBlockGroup dialog = new TextContentBlockGroup();
                    dialog.ComboBox_FrameStart = this.ComboBox_Dialog2_StartFrame;
                    dialog.ComboBox_FrameEnd = this.ComboBox_Dialog2_EndFrame;
                    dialog.TextBlock_Comment = this.TextBlock_Dialog2_Comment;
                    dialog.TextBox_DialogContent = this.TextBox_Dialog2;
                    this.DialogList.Add(dialog);
                }

                {
                    TextContentBlockGroup dialog = new TextContentBlockGroup();
                    dialog.ComboBox_FrameStart = this.ComboBox_Dialog3_StartFrame;
                    dialog.ComboBox_FrameEnd = this.ComboBox_Dialog3_EndFrame;
                    dialog.TextBlock_Comment = this.TextBlock_Dialog3_Comment;
                    dialog.TextBox_DialogContent = this.TextBox_Dialog3;
                    this.DialogList.Add(dialog);
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        private void UpdateTestWindowData(Animation_CombinedData animationFrameList)
        {
            try
            {
                // Selecting an item that is already selected raises no SelectionChanged. So when
                // the play count is already 1 the recount is called directly; otherwise selecting
                // item 0 triggers it through ComboBox_SelectionChanged.
                if (this.ComboBox_PlayTimes.SelectedItem == this.ComboBox_PlayTimes.Items[0])
                {
                    UpdateRepeatTimeData((int)this.ComboBox_PlayTimes.Items[0]);
                }
                else
                {
                    this.ComboBox_PlayTimes.SelectedItem = this.ComboBox_PlayTimes.Items[0];
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        /// <summary>
        /// Example: 24 images of 42 ms played 3 times give 3024 ms, which is 3.024 s, 72 frames and
        /// 72 images. A one-image animation played once passes bounds 1 and 1, so its time is that
        /// image's delay. Every caption range is then reset to none.
        /// </summary>
        private void UpdateRepeatTimeData(int playTimes)
        {
            // The seconds value sums each image's own delay over positions 1 to totalImages,
            // across all plays. The frame count divides those milliseconds by 42 and drops the
            // remainder.
            try
            {
                // 要播放幾次
                this.PlayTimes = playTimes;

                // 取得總偵數
                int totalImages = GetTotalImages();

                // 以第一偵的 delay 時間來當作動畫的固定間隔
                double totalSec = (double)GetAnimationDelay(this.CurrentAnimationFrameList, 1, totalImages) / 1000;

                // 顯示 : 總幀數 = (總秒數 * 1000毫秒) / 每幀持續時間 (skip delay time)
                int totalFrames = GetTotalFrames((int)(totalSec * 1000));

                // 顯示動畫數據
                this.TextBlock_TotalFrames.Text = string.Format("總幀數 = {0} ({1} s), 總圖片數 = {2}", totalFrames, totalSec, totalImages);

                // 重設文字字幕幀數資訊
                ResetTextContentBlock(totalImages);
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        private void ResetTextContentBlock(int totalImages)
        {
            try
            {
                // Every slot gets the full range 1 to totalImages in both lists, with "none" at
                // index 0, and both lists select "none". The label then reads none until a range
                // is picked. Example: 24 images played twice give 48 numbers plus "none", so each
                // list has 49 items.
                foreach (var contentItem in this.DialogList)
                {
                    contentItem.ComboBox_FrameStart.Items.Clear();
                    contentItem.ComboBox_FrameEnd.Items.Clear();

                    contentItem.ComboBox_FrameStart.Items.Add("none");
                    contentItem.ComboBox_FrameEnd.Items.Add("none");

                    for (int i = 1; i <= totalImages; i++)
                    {
                        contentItem.ComboBox_FrameStart.Items.Add(i);
                        contentItem.ComboBox_FrameEnd.Items.Add(i);
                    }

                    contentItem.ComboBox_FrameStart.SelectedIndex = 0;
                    contentItem.ComboBox_FrameEnd.SelectedIndex = 0;

                    UpdateComment(contentItem);
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        private void UpdateTextContentBlock(TextContentBlockGroup dialogGroup)
        {
            try
            {
                // Only runs when both lists have items and a selection. While a list is cleared or
                // refilled, its SelectedIndex is -1 and the call does nothing.
                if (dialogGroup.ComboBox_FrameStart.Items.Count > 0 && dialogGroup.ComboBox_FrameStart.SelectedIndex >= 0 &&
                dialogGroup.ComboBox_FrameEnd.Items.Count > 0 && dialogGroup.ComboBox_FrameEnd.SelectedIndex >= 0)
                {
                    // "none" is the only string item, so a string SelectedValue means no frame is
                    // chosen. When the start is none, the end is forced back to none and gets the
                    // full list 1 to total again.
                    if (dialogGroup.ComboBox_FrameStart.SelectedValue.GetType() == typeof(string))
                    {
                        if (dialogGroup.ComboBox_FrameEnd.SelectedValue.GetType() != typeof(string))
                        {
                            int startNumber = 1;
                            int endNumber = GetTotalImages();

                            // 字串起始時間為 none，所以字串終止時間不可以有數字
                            ResetComboBoxItem(dialogGroup.ComboBox_FrameEnd, startNumber, endNumber);
                            dialogGroup.ComboBox_FrameEnd.SelectedIndex = 0;
                        }
                    }
                    else if (dialogGroup.ComboBox_FrameEnd.SelectedValue.GetType() == typeof(string))
                    {
                        // End at none with a numeric start: the end list becomes start to total,
                        // and the end is set equal to the start, giving a one-image range.
                        // Example: start 7 of 24 gives end items none, 7 to 24, with 7 selected.
                        if (dialogGroup.ComboBox_FrameStart.SelectedValue.GetType() != typeof(string))
                        {
                            int startNumber = (int)dialogGroup.ComboBox_FrameStart.SelectedValue;
                            int endNumber = GetTotalImages();

                            // 字串終止時間為 none，所以終止時間設為與起始時間相同
                            ResetComboBoxItem(dialogGroup.ComboBox_FrameEnd, startNumber, endNumber);
                            dialogGroup.ComboBox_FrameEnd.SelectedValue = dialogGroup.ComboBox_FrameStart.SelectedValue;
                        }
                    }
                    else
                    {
                        // Both numeric: an end before the start is cleared to none, and its list
                        // is narrowed to start to total. Example: start 10 with end 6, out of 24
                        // images, leaves the end at none over items 10 to 24.
                        if ((int)dialogGroup.ComboBox_FrameEnd.SelectedValue < (int)dialogGroup.ComboBox_FrameStart.SelectedValue)
                        {
                            int startNumber = (int)dialogGroup.ComboBox_FrameStart.SelectedValue;
                            int endNumber = GetTotalImages();

                            // 終止時間小於起始時間，終止時間的選項從起始時間開始重新顯示，並設為 none
                            ResetComboBoxItem(dialogGroup.ComboBox_FrameEnd, startNumber, endNumber);
                            dialogGroup.ComboBox_FrameEnd.SelectedIndex = 0;
                        }
                        else if ((int)dialogGroup.ComboBox_FrameEnd.SelectedValue > (int)dialogGroup.ComboBox_FrameStart.SelectedValue)
                        {
                            // 只有當終止偵比第一個選項的數值還大時才執行
                            if ((int)dialogGroup.ComboBox_FrameEnd.Items[1] > (int)dialogGroup.ComboBox_FrameStart.SelectedValue)
                            {
                                // The end value is saved first because a rebuild clears the items,
                                // and the selection with them.
                                int prevIndexValue = (int)dialogGroup.ComboBox_FrameEnd.SelectedValue;
                                int startNumber = (int)dialogGroup.ComboBox_FrameStart.SelectedValue;
                                int endNumber = GetTotalImages();

                                // 終止時間的選項從起始時間開始重新顯示
                                ResetComboBoxItem(dialogGroup.ComboBox_FrameEnd, startNumber, endNumber);

                                // 重新顯示原本選擇的終止時間
                                dialogGroup.ComboBox_FrameEnd.SelectedValue = prevIndexValue;
                            }
                        }
                    }

                    // 依據設定的起始和終止偵 index 計算顯示字串的時間範圍
                    UpdateComment(dialogGroup);
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        public void UpdateComment(TextContentBlockGroup textContentBlockGroup)
        {
            try
            {
                // The label shows the range as 42 ms frame numbers, not image numbers, plus its
                // length in seconds. If either end is none, the label shows "none".
                if (textContentBlockGroup.ComboBox_FrameStart.SelectedValue.GetType() != typeof(string) &&
                    textContentBlockGroup.ComboBox_FrameEnd.SelectedValue.GetType() != typeof(string))
                {
                    // [(20 - 5 + 1) * 42]/1000 = 0.672 ; = 16 * 42 = 672 ; 672/1000 = 0.672
                    double totalSec = (double)GetAnimationDelay(this.CurrentAnimationFrameList, (int)textContentBlockGroup.ComboBox_FrameStart.SelectedItem, (int)textContentBlockGroup.ComboBox_FrameEnd.SelectedItem) / 1000;
                    // A frame number comes from the time before that image: the delay of images 1
                    // to n-1, divided by 42, plus 1. With 84 ms images, start 3 gives 168 ms, 4
                    // frames, frame 5; end 4 gives 252 ms, 6 frames, frame 7; the length, images 3
                    // and 4, is 0.168 s. Start 1 passes bounds 0 and 0 and gets frame 1.
                    int startIndex = GetTotalFrames(GetAnimationDelay(this.CurrentAnimationFrameList, 0, (int)textContentBlockGroup.ComboBox_FrameStart.SelectedItem - 1)) + 1;
                    int endIndex = GetTotalFrames(GetAnimationDelay(this.CurrentAnimationFrameList, 0, (int)textContentBlockGroup.ComboBox_FrameEnd.SelectedItem - 1)) + 1;
                    textContentBlockGroup.TextBlock_Comment.Text = string.Format("第{0}幀~第{1}幀 (總共{2}秒)", startIndex, endIndex, totalSec);
                }
                else
                {
                    textContentBlockGroup.TextBlock_Comment.Text = "none";
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        private int GetAnimationDelay(Animation_CombinedData animationFrameList, int startImage, int endImage)
        {
            int delay = 0;

            try
            {
                // Bounds are 1-based image positions, and both are inclusive. A start past the end
                // returns zero without summing. Delays of 40, 50 and 60 give 150 for (1, 3) and 110
                // for (2, 3). Positions past the end of Frames are the images of the later plays,
                // so (4, 4) gives 40.
                if (startImage > endImage)
                {
                    return delay = 0;
                }

                foreach (var item in animationFrameList.Frames)
                {
                    // Each image's delay comes back every Frames.Count positions, once per play.
                    // The loop visits index, index + Count, index + 2 * Count and so on up to
                    // endImage. Only the first entry of each frame, item[0], supplies the delay.
                    var index = animationFrameList.Frames.IndexOf(item) + 1;

                    // 複合動畫的 delay 只能依據固定間隔來進行計算
                    for (; index <= endImage; index += animationFrameList.Frames.Count)
                    {
                        // Positions below startImage are stepped over but not added.
                        if (index >= startImage)
                            delay += item[0].Delay;
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }

            return delay;
        }

        private DialogContentItem GenerateDialogContentItem()
        {
            // Stays null when any step below throws, such as before an animation is chosen.
            // Button_Click then does nothing.
            DialogContentItem dialogContentItem = null;

            try
            {
                List<ContentItem> itemList = new List<ContentItem>();
                foreach (var item in this.DialogList)
                {
                    // A slot enters the script only with non-blank text and a numeric start and
                    // end. Blank or "none" slots are skipped, so a later slot can move up in the
                    // list.
                    if (!string.IsNullOrWhiteSpace(item.TextBox_DialogContent.Text) &&
                    item.ComboBox_FrameStart.SelectedValue.GetType() != typeof(string) &&
                    item.ComboBox_FrameEnd.SelectedValue.GetType() != typeof(string))
                    {
                        // A typed backslash-n becomes a real line break. The 1-based image numbers
                        // become 0-based frames, and LoadTextContentBlock adds the 1 back.
                        // Example: images 5 to 20 are stored as 4 to 19.
                        itemList.Add(new ContentItem(item.TextBox_DialogContent.Text.Replace("\\n", "\n"), null, (int)item.ComboBox_FrameStart.SelectedValue - 1, (int)item.ComboBox_FrameEnd.SelectedValue - 1));
                    }
                }

                var action = this.ComboBox_AnimationList.SelectedItem as string;

                // -1 = 最後一偵(無限重複)
                dialogContentItem = new DialogContentItem((AnimationTag_Action)Enum.Parse(typeof(AnimationTag_Action), action), AnimationLayer.Character, this.PlayTimes - 1, this.PlayTimes - 1);
                dialogContentItem.ContentList = itemList;
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }

            return dialogContentItem;
        }

        private void LoadTextContentBlock(ContentItem contentItem, TextContentBlockGroup dialog)
        {
            // The start is set before the end. A start change can re-check the slot through the
            // selection handler and rebuild the end list, and the end value is then picked from
            // the rebuilt list. Each value is the stored 0-based frame plus 1.
            try
            {
                // 文字內容
                dialog.TextBox_DialogContent.Text = contentItem.Content;

                // 開始顯示字串時間
                dialog.ComboBox_FrameStart.SelectedValue = contentItem.StartFrame + 1;

                // 字串顯示結束時間
                dialog.ComboBox_FrameEnd.SelectedValue = contentItem.EndFrame + 1;
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        /// <summary>
        /// 取得總影像數(原始圖片數量乘以播放次數)
        /// </summary>
        /// <returns></returns>
        private int GetTotalImages()
        {
            // CurrentAnimationFrameList = 原始圖片動畫數量
            return this.CurrentAnimationFrameList.Frames.Count() * this.PlayTimes;
        }

        /// <summary>
        /// 取得總偵數
        /// </summary>
        /// <param name="totalDelay">總時間(以毫秒計算)</param>
        /// <returns>偵數(每幀固定維持 42 毫秒)</returns>
        private int GetTotalFrames(int totalDelay)
        {
            // Truncating division by a fixed 42 ms per frame: 3024 gives 72, and 100 gives 2,
            // dropping the 16 ms remainder.
            return totalDelay / 42;
        }

        private void ResetComboBoxItem(ComboBox comboBox, int startNumber, int endNumber)
        {
            // A list that already holds "none" plus exactly startNumber to endNumber, which is
            // endNumber - startNumber + 2 items, is left alone so its selection survives; for
            // example, 3 to 24 means 23 items. Any other list is cleared and refilled, which drops
            // the selection.
            try
            {
                // 當資料有更新時，經由下拉式選單來觸發變更
                if (comboBox.Items.Count == endNumber - startNumber + 2 && 
                    (int)comboBox.Items[1] == startNumber && 
                    (int)comboBox.Items[comboBox.Items.Count - 1] == endNumber)
                {
                    Logger.WriteLog(LogType.DEBUG_LOG, "startNumber : {0}, endNumber : {1}, Items.Count : {2}, last member : {3}",
                        startNumber, endNumber, comboBox.Items.Count, (int)comboBox.Items[comboBox.Items.Count - 1]);

                    return;
                }

                comboBox.Items.Clear();
                comboBox.Items.Add("none");
                for (int i = startNumber; i <= endNumber; i++)
                {
                    comboBox.Items.Add(i);
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
        }

        /// <summary>
        /// 檢查時間是否重疊
        /// </summary>
        /// <param name="dialogContentItem"></param>
        /// <returns></returns>
        private bool CheckTheDialogData(DialogContentItem dialogContentItem)
        {
            // Starts true, so an empty or one-item list passes.
            bool result = true;
            try
            {
                if (dialogContentItem.ContentList.Count > 0)
                {
                    ContentItem prev = null;
                    foreach (var item in dialogContentItem.ContentList)
                    {
                        // Items must follow slot order with gaps: each StartFrame must be greater
                        // than the previous EndFrame. Example: a previous end of 9 rejects a start
                        // of 9 and accepts 10. The first problem shows a warning and stops the
                        // loop.
                        if (prev != null)
                        {
                            // 前一個對話的結束時間大於這一個對話的起始時間，瑣考慮時間重疊了
                            if (prev.EndFrame >= item.StartFrame)
                            {
                                MessageBox.Show("時間重疊或字串順序不正確, 請檢查各文字的播放區間", "Warning");

                                result = false;
                                break;
                            }
                        }

                        prev = item;
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", exc.ToString());
            }
            return result;
        }

        /// <summary>
        /// Holds the four controls of one caption slot so the three slots can be handled in loops.
        /// Init sets the fields.
        /// </summary>
        public class TextContentBlockGroup
        {
            public ComboBox ComboBox_FrameStart = null;
            public ComboBox ComboBox_FrameEnd = null;

            public TextBlock TextBlock_Comment = null;
            public TextBox TextBox_DialogContent = null;
        }
    }
}
