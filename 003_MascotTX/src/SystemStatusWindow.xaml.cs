using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

/// <summary>
/// The Mascot_TX namespace contians SystemStatusWindow xaml
/// </summary>
namespace Mascot_TX
{
    /// <summary>
    /// Interaction logic for SystemStatusWindow
    /// </summary>
    public partial class SystemStatusWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The main window instance
        /// </summary>
        Window mainWindow;

        /// <summary>
        /// The main window viewmodel
        /// </summary>
        MainWindowViewModel mainWindowViewModel;

        /// <summary>
        /// SystemStatusWindow constructer
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:RemoveCallsToDispose", MessageId = "SystemStatusUIData", Justification = "<Pending>")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", MessageId = "SystemStatusUIData", Justification = "<Pending>")]
        public SystemStatusWindow(SystemInfoHelper.SystemInfoType infoType, Window window)
        {
            // Order matters here. InfoType must be set before InitUI, which switches on it.
            // InitializeComponent must run before InitUI, because each row added there raises
            // CollectionChanged, whose handler sets named elements such as Item_1 and
            // Background_Cover.
            try
            {
                /// DataContext binding to "this"
                this.DataContext = this;

                mainWindow = window;
                // The owner's DataContext must be a MainWindowViewModel. Otherwise the cast
                // throws, the rest of construction is skipped and the error is only logged,
                // leaving a window with no rows.
                mainWindowViewModel = (MainWindowViewModel)window.DataContext;

                /// Set system info type
                InfoType = infoType;

                /// Initial Data List
                SystemStatusDataList = new ObservableCollection<SystemStatusUIData>();
                SystemStatusDataList.CollectionChanged += SystemStatusDataList_CollectionChanged;

                /// Initial Component
                InitializeComponent();
                InitUI();
            }
            catch (Exception except)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", except.ToString());
            }
        }

        /// <summary>
        /// Implemented event handler for INotifyPropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Call this to notify data binding client.
        /// </summary>
        /// <param name="propertyName"> The property data of this binding </param>
        private void OnPropertyChanged(string propertyName = "")
        {
            // Passing an empty name tells WPF bindings that every property of this window may have
            // changed.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The observable collection of SystemStatusUIData
        /// </summary>
        public ObservableCollection<SystemStatusUIData> SystemStatusDataList
        {
            get { return _SystemStatusDataList; }
            set
            {
                if (_SystemStatusDataList != value)
                {
                    _SystemStatusDataList = value;
                    /// Notify data binding client call SystemStatusDataList
                    OnPropertyChanged("SystemStatusDataList");
                }
            }
        }
        /// <summary>
        /// Back field of SystemStatusDataList
        /// </summary>
        ObservableCollection<SystemStatusUIData> _SystemStatusDataList;

        /// <summary>
        /// The InfoType of the subwindow.
        /// The subwindow initialed by specified InfoType to distinguish.
        /// </summary>
        public SystemInfoHelper.SystemInfoType InfoType
        {
            get { return _InfoType; }
            set
            {
                if (_InfoType != value)
                {
                    _InfoType = value;
                    /// Notify data binding client call InfoType
                    OnPropertyChanged("InfoType");
                }
            }
        }
        /// <summary>
        /// Back field of InfoType
        /// </summary>
        SystemInfoHelper.SystemInfoType _InfoType;

        /// <summary>
        /// Handles the DragBar_MouseDown event
        /// </summary>
        /// <param name="sender"> The item that sends this event </param>
        /// <param name="e"> The event arguments </param>
        private void DragBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                /// Focus the subwindow
                this.Focus();
                /// Call DragMove() when MouseDown event was handled
                DragMove();

                /// Keep the subwindow on the screen after dragged.
                /// Get the dpi of current window
                DpiScale dpi = VisualTreeHelper.GetDpi(this);
                // Only the bottom edge is kept on screen. Example: screen bounds top 0 and height
                // 1080, window height 120, dropped at Top 1000. Since 1000 + 120 exceeds 1080, Top
                // becomes 960. The top, left and right edges are not adjusted.
                WpfScreen screen = WpfScreen.GetScreenFrom(this, dpi);
                if (this.Top + this.Height > screen.DeviceBounds.Top + screen.DeviceBounds.Height)
                {
                    this.Top = (screen.DeviceBounds.Top + screen.DeviceBounds.Height) - this.Height;
                }

                /// Update appConfig data
                UpdateSystemInfowindowData();
            }
            catch (Exception except)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", except.ToString());
            }
        }

        /// <summary>
        /// Handles the Button_Click event
        /// </summary>
        /// <param name="sender"> The item that sends this event </param>
        /// <param name="e"> The event arguments </param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button bn = (Button)sender;

                // Buttons are told apart by x:Name, so the names here must match the XAML.
                if (bn.Name.Equals("CloseButton"))
                {
                    /// Hide the subwindow
                    SetHide(true);
                }
                else if (bn.Name.Equals("ZoomButton"))
                {

                }
            }
            catch (Exception except)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", except.ToString());
            }
        }

        /// <summary>
        /// Handles the CollapseButton_CheckChanged event
        /// </summary>
        /// <param name="sender"> The item that sends this event </param>
        /// <param name="e"> The event arguments </param>
        private void CollapseButton_CheckChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                ToggleButton collapseBn = (ToggleButton)sender;

                // Checked and Unchecked are both wired to this handler in the XAML, and the routed
                // event name says which one fired. Only DISK reacts to the collapse flag in
                // UpdateGridItem.
                if(e.RoutedEvent.Name.Equals("Checked"))
                {
                    /// Collapse Subwindow
                    UpdateGridItem(true, false);
                }
                else if(e.RoutedEvent.Name.Equals("Unchecked"))
                {
                    /// Expand Subwindow
                    UpdateGridItem(false, false);
                }

                /// Update appConfig data
                UpdateSystemInfowindowData();
            }
            catch (Exception except)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", except.ToString());
            }
        }

        /// <summary>
        /// Handles the SystemStatusDataList_CollectionChanged event
        /// </summary>
        /// <param name="sender"> The item that sends this event </param>
        /// <param name="e"> The event arguments </param>
        private void SystemStatusDataList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Replace, Move and Reset are ignored; only Add and Remove relayout. The layout is
                // always rebuilt expanded here, so for DISK any added row leaves the window at its
                // large size even if the toggle is checked.
                if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove)
                {
                    ObservableCollection<SystemStatusUIData> ls = (ObservableCollection<SystemStatusUIData>)sender;

                    /// Update grid item
                    UpdateGridItem(false, true);
                }
            }
            catch (Exception except)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", except.ToString());
            }
        }

        /// <summary>
        /// Handles the Window_MouseDoubleClick event
        /// </summary>
        /// <param name="sender"> The item that sends this event </param>
        /// <param name="e"> The event arguments </param>
        private void Window_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                /// Don't let mainwindow hear this event
                e.Handled = true;

                /// If DoubleClick with mouse right button
                if (e.ChangedButton == MouseButton.Right)
                {
                    Logger.WriteLog(LogType.TRACE_LOG, "Double Click Right");

                    /// Hide the subwindow
                    SetHide(true);
                }
            }
            catch (Exception except)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", except.ToString());
            }
        }

        /// <summary>
        /// Call this to update necessary data from app
        /// </summary>
        /// <param name="data"> The data to update depends on InfoType </param>
        /// <returns> If process was successful return true, otherwise return false. </returns>
        public bool UpdateData(object data)
        {
            // Row indices used below follow the order in which InitUI adds rows. CPU and RAM use
            // row 0. DISK uses row 0 for used space, 1 for read and 2 for write. NET uses 0 for
            // upload and 1 for download. A payload of the wrong type is logged but still returns
            // true; only an exception, such as null data or a missing row, returns false.
            bool bRet = true;

            try
            {
                switch (InfoType)
                {
                    case SystemInfoHelper.SystemInfoType.CPU:
                        {
                            /// Check input data type
                            if (data.GetType() == typeof(double))
                            {
                                double botData = (double)data;

                                /// Update first bar value
                                SystemStatusDataList[0].PercentageBarValue = botData;
                                /// Update first display value
                                SystemStatusDataList[0].InfoValue = string.Format("{0}%", botData.ToString("F0"));
                            }
                            else
                            {
                                Logger.WriteLog(LogType.ERROR_LOG, "Error : Wrong input data type : {0}", data.GetType());
                            }
                        }
                        break;
                    case SystemInfoHelper.SystemInfoType.RAM:
                        {
                            /// Check input data type
                            if (data.GetType() == typeof(SystemInfoHelper.MemoryUsage))
                            {
                                SystemInfoHelper.MemoryUsage ramData = (SystemInfoHelper.MemoryUsage)data;

                                // The values get a "GB" suffix as they arrive, with no unit
                                // conversion. Example: total 16 and available 6.5 give used 9.5
                                // and 59.375 percent, floored to 59 and shown as "9.5/16 GB
                                // (59%)".
                                double ramUseBot = ramData.TotalPhysicalMemory - ramData.AvailablePhysicalMemory;
                                double ramTotalBot = ramData.TotalPhysicalMemory;
                                // Floored, not rounded, so 99.9 percent shows as 99.
                                double ramPercentBot = Math.Floor((ramUseBot / ramTotalBot) * 100);

                                /// Update first bar value
                                SystemStatusDataList[0].PercentageBarValue = ramPercentBot;
                                /// Update first display value
                                SystemStatusDataList[0].InfoValue = string.Format("{0}/{1} GB ({2}%)", Math.Round(ramUseBot, 1, MidpointRounding.AwayFromZero), Math.Round(ramTotalBot, 1, MidpointRounding.AwayFromZero), ramPercentBot);

                            }
                            else
                            {
                                Logger.WriteLog(LogType.ERROR_LOG, "Error : Wrong input data type : {0}", data.GetType());
                            }
                        }
                        break;
                    case SystemInfoHelper.SystemInfoType.DISK:
                        {
                            /// Check input data type
                            if (data.GetType() == typeof(List<SystemInfoHelper.DiskUsage>))
                            {
                                // Only the aggregate "_Total" entry is read, matched exactly and
                                // case-sensitively; per-disk entries are ignored.
                                SystemInfoHelper.DiskUsage diskData = ((List<SystemInfoHelper.DiskUsage>)data).FirstOrDefault(x => x.Name == "_Total");

                                double diskTimePercent = Math.Floor(diskData.DiskTime);

                                /// Disk percentage bar is disable
                                SystemStatusDataList[1].PercentageBarValue = 0;
                                /// Disk read speed
                                if (diskData.Read < 1024)
                                {
                                    /// Update second display value
                                    SystemStatusDataList[1].InfoValue = string.Format("{0} KB/s", Math.Floor(diskData.Read));
                                }
                                else
                                {
                                    /// Update second display value
                                    SystemStatusDataList[1].InfoValue = string.Format("{0} MB/s", Math.Floor(diskData.Read / 1024));
                                }

                                /// Disk percentage bar is disable
                                SystemStatusDataList[2].PercentageBarValue = 0;
                                /// Disk write speed
                                if (diskData.Write < 1024)
                                {
                                    /// Update third display value
                                    SystemStatusDataList[2].InfoValue = string.Format("{0} KB/s", Math.Floor(diskData.Write));
                                }
                                else
                                {
                                    /// Update third display value
                                    SystemStatusDataList[2].InfoValue = string.Format("{0} MB/s", Math.Floor(diskData.Write / 1024));
                                }
                            }
                            else if (data.GetType() == typeof(List<DriveInfo>))
                            {
                                List<DriveInfo> sizeData = (List<DriveInfo>)data;

                                double diskSizeUseBot = 0;
                                double diskSizeTotalBot = 0;
                                double diskSizePercentageBot = 0;

                                foreach (DriveInfo di in sizeData)
                                {
                                    // Only fixed drives are summed; removable, network and optical
                                    // drives are left out.
                                    if (di.DriveType == DriveType.Fixed)
                                    {
                                        diskSizeUseBot += di.TotalSize - di.AvailableFreeSpace;
                                        diskSizeTotalBot += di.TotalSize;
                                    }
                                }

                                // Bytes become whole GiB before the percentage is taken, so the
                                // percentage comes from the floored values. Example: 250.7 used of
                                // 476.9 becomes 250/476, or 52.52, shown as 52%.
                                diskSizeUseBot = Math.Floor(diskSizeUseBot / 1024 / 1024 / 1024);
                                diskSizeTotalBot = Math.Floor(diskSizeTotalBot / 1024 / 1024 / 1024);
                                diskSizePercentageBot = Math.Floor((diskSizeUseBot / diskSizeTotalBot) * 100);

                                /// Update first bar value
                                SystemStatusDataList[0].PercentageBarValue = diskSizePercentageBot;
                                /// Update first display value
                                SystemStatusDataList[0].InfoValue = string.Format("{0}/{1} GB ({2}%)", diskSizeUseBot, diskSizeTotalBot, diskSizePercentageBot);
                            }
                            else
                            {
                                Logger.WriteLog(LogType.ERROR_LOG, "Error : Wrong input data type : {0}", data.GetType());
                            }
                        }
                        break;
                    case SystemInfoHelper.SystemInfoType.NET:
                        {
                            /// Check input data type
                            if (data.GetType() == typeof(List<SystemInfoHelper.NetworkUsage>))
                            {
                                List<SystemInfoHelper.NetworkUsage> netDataList = (List<SystemInfoHelper.NetworkUsage>)data;

                                double upload = 0;
                                double download = 0;

                                // Traffic from all entries is summed into one total. An empty list
                                // shows "0 KB/s".
                                foreach (SystemInfoHelper.NetworkUsage netData in netDataList)
                                {
                                    upload += netData.Upload;
                                    download += netData.Download;
                                }

                                /// Disable bar
                                SystemStatusDataList[0].PercentageBarValue = 0;
                                // Uses the same 1024 threshold and flooring as the disk speeds.
                                if (upload < 1024)
                                {
                                    /// Update first display value
                                    SystemStatusDataList[0].InfoValue = string.Format("{0} KB/s", Math.Floor(upload));
                                }
                                else
                                {
                                    /// Update first display value
                                    SystemStatusDataList[0].InfoValue = string.Format("{0} MB/s", Math.Floor(upload / 1024));
                                }

                                /// Disable bar
                                SystemStatusDataList[1].PercentageBarValue = 0;
                                if (download < 1024)
                                {
                                    /// Update second display value
                                    SystemStatusDataList[1].InfoValue = string.Format("{0} KB/s", Math.Floor(download));
                                }
                                else
                                {
                                    /// Update second display value
                                    SystemStatusDataList[1].InfoValue = string.Format("{0} MB/s", Math.Floor(download / 1024));
                                }
                            }
                            else
                            {
                                Logger.WriteLog(LogType.ERROR_LOG, "Error : Wrong input data type : {0}", data.GetType());
                            }

                        }
                        break;
                }
            }
            catch (Exception e)
            {
                bRet = false;
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }

            return bRet;
        }

        /// <summary>
        /// Call this to initalize UI
        /// </summary>
        public void InitUI()
        {
            // Each call appends rows, so this must run only once, and the constructor already
            // calls it. The rows added here, in this order, are the indices UpdateData writes to.
            try
            {
                string subName = "";

                switch (InfoType)
                {
                    case SystemInfoHelper.SystemInfoType.CPU:
                        {
                            // FindResource throws when a key is missing. The catch then skips the
                            // remaining rows and the title assignment.
                            subName = mainWindow.FindResource("String_SystemInfo_CPU_Stats").ToString();
                            SystemStatusDataList.Add(new SystemStatusUIData()
                            {
                                DataName = mainWindow.FindResource("String_SystemInfo_Usage").ToString(),
                                InfoValue = string.Format("{0}%", 0.ToString("F0")),
                                PercentageBarValue = 0,
                            });
                        }
                        break;
                    case SystemInfoHelper.SystemInfoType.RAM:
                        {
                            subName = mainWindow.FindResource("String_SystemInfo_Ram_Stats").ToString();
                            SystemStatusDataList.Add(new SystemStatusUIData()
                            {
                                DataName = mainWindow.FindResource("String_SystemInfo_Usage").ToString(),
                                InfoValue = string.Format("{0}/{1} GB ({2}%)", 0, 0, 0),
                                PercentageBarValue = 0,
                            });
                        }
                        break;
                    case SystemInfoHelper.SystemInfoType.DISK:
                        {
                            subName = mainWindow.FindResource("String_SystemInfo_Disk_Stats").ToString();
                            // Row 0 keeps this placeholder until the first drive list arrives in
                            // UpdateData, which replaces it with the "used/total GB (%)" form.
                            SystemStatusDataList.Add(new SystemStatusUIData()
                            {
                                DataName = mainWindow.FindResource("String_SystemInfo_Usage").ToString(),
                                InfoValue = string.Format("{0}%", 0),
                                PercentageBarValue = 0,
                            });
                            SystemStatusDataList.Add(new SystemStatusUIData()
                            {
                                DataName = mainWindow.FindResource("String_SystemInfo_Disk_ReadSpeed").ToString(),
                                InfoValue = string.Format("{0} MB/s", 0),
                                PercentageBarValue = 0,
                                IsShowPercentageBar = false,
                            });
                            SystemStatusDataList.Add(new SystemStatusUIData()
                            {
                                DataName = mainWindow.FindResource("String_SystemInfo_Disk_WriteSpeed").ToString(),
                                InfoValue = string.Format("{0} MB/s", 0),
                                PercentageBarValue = 0,
                                IsShowPercentageBar = false,
                            });
                        }
                        break;
                    case SystemInfoHelper.SystemInfoType.NET:
                        {
                            subName = mainWindow.FindResource("String_SystemInfo_Net_Stats").ToString();
                            SystemStatusDataList.Add(new SystemStatusUIData()
                            {
                                DataName = mainWindow.FindResource("String_SystemInfo_Net_Upload").ToString(),
                                InfoValue = string.Format("{0} MB/s", 0),
                                PercentageBarValue = 0,
                                IsShowPercentageBar = false,
                            });
                            SystemStatusDataList.Add(new SystemStatusUIData()
                            {
                                DataName = mainWindow.FindResource("String_SystemInfo_Net_Download").ToString(),
                                InfoValue = string.Format("{0} MB/s", 0),
                                PercentageBarValue = 0,
                                IsShowPercentageBar = false,
                            });
                        }
                        break;
                }

                /// Update window title
                TextBlock_Title.Text = subName;
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// Update Grid Item depends on InfoType
        /// </summary>
        /// <param name="bIsCollapse"> Used to determine is this subwindow is expand or collapse </param>
        /// <param name="bIsChangeCollapseButtonVisibility"> Used to ensure will subwindow changed CollapseButton Visibility </param>
        private void UpdateGridItem(bool bIsCollapse, bool bIsChangeCollapseButtonVisibility)
        {
            try
            {
                switch (InfoType)
                {
                    case SystemInfoHelper.SystemInfoType.None:
                        {
                            /// Update background source
                            Background_Cover.Source = (BitmapImage)this.FindResource("Background_Small");
                            /// Disabled CollapseButton
                            Item_1.Visibility = System.Windows.Visibility.Visible;
                            Item_2.Visibility = System.Windows.Visibility.Collapsed;
                            Item_Buttom.Visibility = System.Windows.Visibility.Collapsed;
                            CollapseButton.Visibility = System.Windows.Visibility.Collapsed;
                            // Height is set on both the window and the root grid. The values 96,
                            // 120 and 172 pair with the small, medium and large backgrounds.
                            this.Height = 96;
                            root.Height = 96;

                        }
                        break;
                    case SystemInfoHelper.SystemInfoType.CPU:
                    case SystemInfoHelper.SystemInfoType.RAM:
                    case SystemInfoHelper.SystemInfoType.NET:
                        {
                            /// Update background source
                            Background_Cover.Source = (BitmapImage)this.FindResource("Background_Medium");
                            // These types always use the single-item layout. The collapse flag is
                            // ignored and the toggle stays hidden.
                            Item_1.Visibility = System.Windows.Visibility.Visible;
                            Item_2.Visibility = System.Windows.Visibility.Collapsed;
                            Item_Buttom.Visibility = System.Windows.Visibility.Visible;
                            /// Disabled
                            CollapseButton.Visibility = System.Windows.Visibility.Collapsed;
                            this.Height = 120;
                            root.Height = 120;
                        }
                        break;
                    case SystemInfoHelper.SystemInfoType.DISK:
                        {
                            /// Small Size
                            if (bIsCollapse)
                            {
                                /// Update background source
                                Background_Cover.Source = (BitmapImage)this.FindResource("Background_Medium");
                                Item_1.Visibility = System.Windows.Visibility.Visible;
                                Item_2.Visibility = System.Windows.Visibility.Collapsed;
                                Item_Buttom.Visibility = System.Windows.Visibility.Visible;
                                CollapseButton.Visibility = System.Windows.Visibility.Visible;
                                this.Height = 120;
                                root.Height = 120;
                            }
                            /// Large Size
                            else
                            {
                                /// Update background source
                                Background_Cover.Source = (BitmapImage)this.FindResource("Background_Large");
                                Item_1.Visibility = System.Windows.Visibility.Visible;
                                Item_2.Visibility = System.Windows.Visibility.Visible;
                                Item_Buttom.Visibility = System.Windows.Visibility.Visible;
                                CollapseButton.Visibility = System.Windows.Visibility.Visible;
                                this.Height = 172;
                                root.Height = 172;
                            }
                        }
                        break;
                    default:
                        {
                            // Values outside the known types are logged, and the layout is left as
                            // it was.
                            Logger.WriteLog(LogType.ERROR_LOG, "Error InfoType : {0}", InfoType.ToString());
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// Call this to set the window rect
        /// </summary>
        /// <param name="rect"> A rect structure saved in appConfig </param>
        public void SetPosition(Rect rect)
        {
            try
            {
                // Rect.Empty means no stored position, so the window keeps its default placement.
                // Only Top and Left are applied; the size comes from UpdateGridItem.
                if(rect != Rect.Empty)
                {
                    this.Top = rect.Top;
                    this.Left = rect.Left;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// Call this to set the window collapse status
        /// </summary>
        /// <param name="isCollapse"> A bool value saved in appConfig </param>
        public void SetIsCollapse(bool isCollapse)
        {
            try
            {
                // A null IsChecked counts as collapsed, matching how the state is saved. IsChecked
                // is assigned only when it differs, since each assignment raises Checked or
                // Unchecked, which relayouts and saves. The toggle starts unchecked, so restoring
                // false changes nothing.
                if(isCollapse != (CollapseButton.IsChecked ?? true))
                {
                    if(isCollapse)
                    {
                        CollapseButton.IsChecked = true;
                    }
                    else
                    {
                        CollapseButton.IsChecked = false;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// Call this to set visibility of this subwindow "hide"
        /// </summary>
        /// <param name="isUpdateData"> Used to determine is Hide() will update appconfig </param>
        public void SetHide(bool isUpdateData)
        {
            try
            {
                // Hide runs before the save so IsVisible already reads false when it is recorded.
                this.Hide();

                if(isUpdateData)
                {
                    UpdateSystemInfowindowData();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// Call this to set visibility of this subwindow "show"
        /// </summary>
        /// <param name="isUpdateData"> Used to determine is Show() will update appconfig </param>
        public void SetShow(bool isUpdateData)
        {
            try
            {
                // Show runs before the save so IsVisible already reads true when it is recorded.
                this.Show();

                if(isUpdateData)
                {
                    UpdateSystemInfowindowData();
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }

        /// <summary>
        /// Use this to update SystemInfowindowData in appConfig
        /// </summary>
        private void UpdateSystemInfowindowData()
        {
            try
            {
                /// Update appConfig data
                if (mainWindowViewModel.appConfig.SystemInfowindowList.Any(x => x.systemInfoType == this.InfoType))
                {
                    SystemInfoHelper.SystemInfowindowData infoData = mainWindowViewModel.appConfig.SystemInfowindowList.FirstOrDefault(x => x.systemInfoType == this.InfoType);

                    // Width and Height are stored too, but SetPosition reads back only Top and
                    // Left.
                    infoData.WindowRect = new Rect(this.Left, this.Top, this.Width, this.Height);
                    infoData.isCollapse = this.CollapseButton.IsChecked ?? true;
                    infoData.isVisible = this.IsVisible;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }
        }
    }

    /// <summary>
    /// Converter for Visibility of Layer
    /// </summary>
    public class SystemStatusUserControlVisibilityConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converter method
        /// </summary>
        /// <param name="value"> The data sent from source </param>
        /// <param name="targetType"> The data type targeted of this convert, this param hasn't been used yet.</param>
        /// <param name="parameter"> The converter parameter </param>
        /// <param name="culture"> The culture info of application </param>
        /// <returns> A visibility value. "Visible" Or "Collapsed" </returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Maps InfoType to the visibility of a status control, with the converter parameter
            // "First" or "Second" choosing which one. The result falls back to Visible for an
            // unknown parameter, an unlisted type, or any exception, such as a null parameter or a
            // value that is not an InfoType.
            Visibility retVis = Visibility.Visible;

            try
            {
                string uiLocation = (string)parameter;
                SystemInfoHelper.SystemInfoType infoType = (SystemInfoHelper.SystemInfoType)value;

                /// If this is the first UI's visibility binding
                if (uiLocation.Equals("First", System.StringComparison.OrdinalIgnoreCase))
                {
                    switch (infoType)
                    {
                        case SystemInfoHelper.SystemInfoType.CPU:
                        case SystemInfoHelper.SystemInfoType.RAM:
                        case SystemInfoHelper.SystemInfoType.DISK:
                            {
                                retVis = Visibility.Visible;
                            }
                            break;
                        case SystemInfoHelper.SystemInfoType.NET:
                            {
                                retVis = Visibility.Collapsed;
                            }
                            break;
                    }
                }
                /// If this is the second UI's visibility binding
                else if(uiLocation.Equals("Second", System.StringComparison.OrdinalIgnoreCase))
                {
                    switch (infoType)
                    {
                        case SystemInfoHelper.SystemInfoType.CPU:
                        case SystemInfoHelper.SystemInfoType.RAM:
                        case SystemInfoHelper.SystemInfoType.DISK:
                        case SystemInfoHelper.SystemInfoType.NET:
                            {
                                retVis = Visibility.Collapsed;
                            }
                            break;
                    }
                }
                else
                {
                    Logger.WriteLog(LogType.ERROR_LOG, "Error SystemInfoType : {0}, par : {1}", infoType.ToString(), uiLocation);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", e.ToString());
            }

            return retVis;
        }

        /// <summary>
        /// Converter method callback
        /// </summary>
        /// <param name="value"> The data sent from source </param>
        /// <param name="targetType"> The data type targeted of this convert, this param hasn't been used yet.</param>
        /// <param name="parameter"> The converter parameter </param>
        /// <param name="culture"> The culture info of application </param>
        /// <returns> Converting back is not supported, so no value is returned </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning UnsetValue means a two-way binding writes nothing back to the source.
            return DependencyProperty.UnsetValue;
        }
    }
}
