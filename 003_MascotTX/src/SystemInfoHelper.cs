/*
 * Collects live system usage figures from Windows performance counters and related APIs. It
 * reports CPU percentages, physical memory in GiB, per-disk read, write and busy time, and
 * per-adapter network throughput, plus drive and adapter lists. Disk and network counters are
 * cached in diskCounters and networkCounters. UpdateDiskCounterList and UpdateNetworkCounterList
 * synchronize these lists with the current counter instances before every read, adding new
 * instances and dropping vanished ones. Rate counters report 0 on their first NextValue, so
 * meaningful values come from repeated calls on the same cached counter objects. Uninitialize
 * disposes them, and the nested classes carry results and a window's layout state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Threading;

namespace Mascot_TX
{
    public class SystemInfoHelper
    {
        #region CPU
        /// <summary>
        /// Created lazily by GetUsage_CPU. The idle counter is also created and primed by Init.
        /// </summary>
        public PerformanceCounter cpuCounter;
        public PerformanceCounter cpuCounterIdle;
        public PerformanceCounter cpuCounterInfo;

        #endregion

        /// <summary>
        /// Holds one entry per PhysicalDisk counter instance, kept current by
        /// UpdateDiskCounterList.
        /// </summary>
        public List<DiskCounter> diskCounters = new List<DiskCounter>();

        /// <summary>
        /// Runs Init, so the idle counter and both counter lists are filled once the constructor
        /// returns.
        /// </summary>
        public SystemInfoHelper()
        {
            Init();
        }

        /// <summary>
        /// 執行各項初始化項目
        /// </summary>
        public void Init()
        {
            try
            {
                // The guard keeps an existing counter if Init runs again. The first NextValue is
                // discarded to give the counter a baseline, so the next GetUsage_CPU("Idle")
                // returns a real reading instead of 0.
                if (cpuCounterIdle == null)
                {
                    cpuCounterIdle = new PerformanceCounter("Processor", "% Idle Time", "_Total");
                    cpuCounterIdle.NextValue();
                }
                // Each update catches its own exceptions, so a disk failure does not prevent the
                // network list from being built.
                UpdateDiskCounterList();
                UpdateNetworkCounterList();
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
            }
        }

        /// <summary>
        /// 回收資源
        /// </summary>
        public void Uninitialize()
        {
            // Disposes, in order, whichever of the three CPU counters were created, then the three
            // counters of each disk entry, then the three of each network entry.
            try
            {
                if (cpuCounter != null)
                    cpuCounter.Dispose();
                if (cpuCounterIdle != null)
                    cpuCounterIdle.Dispose();
                if (cpuCounterInfo != null)
                    cpuCounterInfo.Dispose();
                foreach (DiskCounter item in diskCounters)
                {
                    item.diskCounter_Read.Dispose();
                    item.diskCounter_Write.Dispose();
                    item.diskCounter_DiskTime.Dispose();
                }
                foreach (NetworkCounter item in networkCounters)
                {
                    item.NetworkUpload.Dispose();
                    item.NetworkDownload.Dispose();
                    item.NetworkBandwidth.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
            }
        }

        /// <summary>
        /// 取得系統 CPU 資訊
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public double GetUsage_CPU(string key)
        {
            // Keys other than "Processor", "Idle" and "Info" fall through the switch and return 0.
            // Any exception returns -1, so callers can tell a failure from a zero reading.
            double result = 0;

            try
            {
                switch (key)
                {
                    case "Processor":
                        // Created on first use and reused, because a fresh rate counter's first
                        // NextValue returns 0. The very first "Processor" call therefore returns
                        // 0.
                        if (cpuCounter == null)
                            cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total");
                        result = cpuCounter.NextValue();
                        break;
                    case "Idle":
                        if (cpuCounterIdle == null)
                            cpuCounterIdle = new PerformanceCounter("Processor", "% Idle Time", "_Total");
                        result = cpuCounterIdle.NextValue();
                        break;
                    case "Info":
                        // Opened read-only, as the fourth argument specifies, on the Processor
                        // Information category.
                        if (cpuCounterInfo == null)
                            cpuCounterInfo = new PerformanceCounter("Processor Information", "% Processor Utility", "_Total", true);
                        result = cpuCounterInfo.NextValue();
                        break;
                }

            }
            catch (System.Exception ex)
            {
                result = -1;
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
            }

            return result;
        }

        public MemoryUsage GetMemoryUsage()
        {
            // On failure the returned object keeps both values at 0.
            MemoryUsage usage = new MemoryUsage();
            try
            {
                var c_MemInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
                // Dividing bytes by 1024 three times gives GiB: 17179869184 bytes becomes 16.0.
                usage.TotalPhysicalMemory = c_MemInfo.TotalPhysicalMemory / 1024.0 / 1024.0 / 1024.0;
                usage.AvailablePhysicalMemory = c_MemInfo.AvailablePhysicalMemory / 1024.0 / 1024.0 / 1024.0;
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
            }
            return usage;
        }

        public List<DiskUsage> GetDiskUsage()
        {
            List<DiskUsage> DiskUsagelist = new List<DiskUsage>();

            try
            {
                // Syncs the counter list first, so disks added or removed since the last call are
                // reflected. Newly added disks report 0 on this first read.
                UpdateDiskCounterList();

                foreach (var item in diskCounters)
                {
                    // The name is the text after the last space: "0 C:" becomes "C:", while
                    // "_Total" has no space, so LastIndexOf gives -1 and the whole name is kept.
                    // Rates are bytes per second divided by 1024 and rounded to even, so 2560 B/s
                    // becomes 2.5 and then 2.
                    DiskUsage diskUsage = new DiskUsage()
                    {
                        Name = item.InstanceName.Substring(item.InstanceName.LastIndexOf(' ') + 1),
                        Read = Math.Round(item.diskCounter_Read.NextValue() / 1024),
                        Write = Math.Round(item.diskCounter_Write.NextValue() / 1024),
                        DiskTime = item.diskCounter_DiskTime.NextValue()
                    };
                    DiskUsagelist.Add(diskUsage);
                    Logger.WriteLog(LogType.TRACE_LOG, "Disk {0}, Read: {1}, Write:{2}, Time:{3}", diskUsage.Name, diskUsage.Read, diskUsage.Write, diskUsage.DiskTime);
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
            }
            return DiskUsagelist;
        }

        public void UpdateDiskCounterList()
        {
            try
            {
                // Rereads the instance names on every call, so it can safely run before each
                // sample.
                PerformanceCounterCategory diskCounterCagegory = new PerformanceCounterCategory("PhysicalDisk");
                var InstanceNames = diskCounterCagegory.GetInstanceNames();
                // A disk that is gone is dropped, as its counters would throw.
                diskCounters.RemoveAll(x => !InstanceNames.Contains(x.InstanceName));
                for (int i = 0; i < InstanceNames.Length; i++)
                {
                    //Updated instance and add new.
                    string Name = InstanceNames[i];
                    // Keyed by instance name, so repeated calls never duplicate a disk.
                    if (!diskCounters.Any(x => x.InstanceName == Name))
                    {
                        DiskCounter item = new DiskCounter
                        {
                            InstanceName = Name,
                            diskCounter_Read = new PerformanceCounter("PhysicalDisk", "Disk Read Bytes/Sec", Name),
                            diskCounter_Write = new PerformanceCounter("PhysicalDisk", "Disk Write Bytes/Sec", Name),
                            diskCounter_DiskTime = new PerformanceCounter("PhysicalDisk", "% Disk Time", Name),
                        };
                        diskCounters.Add(item);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
            }
        }
        /// <summary>
        /// Returns all drives from DriveInfo.GetDrives, or an empty list if that call throws.
        /// </summary>
        public List<DriveInfo> GetDiskData()
        {
            var list = new List<DriveInfo>();
            try
            {
                list = DriveInfo.GetDrives().ToList();
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
            }
            return list;
        }

        public List<NetworkUsage> GetNetworkStatus()
        {
            List<NetworkUsage> NetworkUsagelist = new List<NetworkUsage>();
            try
            {
                UpdateNetworkCounterList();
                foreach (var item in networkCounters)
                {
                    // All three values are divided by 1024. Upload and Download become KB per
                    // second, while Bandwidth (Current Bandwidth is in bits per second) becomes
                    // kilobits per second. The shared divisor cancels in
                    // NetworkUsage.GetNetworkUtilization.
                    NetworkUsage networkUsage = new NetworkUsage
                    {
                        Name = item.InstanceName,
                        Upload = item.NetworkUpload.NextValue() / 1024,
                        Download = item.NetworkDownload.NextValue() / 1024,
                        Bandwidth = item.NetworkBandwidth.NextValue() / 1024
                    };
                    NetworkUsagelist.Add(networkUsage);
                    Logger.WriteLog(LogType.TRACE_LOG, "Network {0}, Upload: {1}, Download:{2}", networkUsage.Name, networkUsage.Upload, networkUsage.Download);
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
            }
            return NetworkUsagelist;
        }

        /// <summary>
        /// Holds one entry per Network Interface instance, maintained by UpdateNetworkCounterList
        /// and disposed by Uninitialize.
        /// </summary>
        public List<NetworkCounter> networkCounters = new List<NetworkCounter>();

        public void UpdateNetworkCounterList()
        {
            try
            {
                PerformanceCounterCategory networkCounterCagegory = new PerformanceCounterCategory("Network Interface");
                var InstanceNames = networkCounterCagegory.GetInstanceNames();
                // Drops adapters whose counter instance no longer exists, so their counters are
                // not read again.
                networkCounters.RemoveAll(x => !InstanceNames.Contains(x.InstanceName));
                for (int i = 0; i < InstanceNames.Length; i++)
                {
                    //Updated instance and add new.
                    string Name = InstanceNames[i];
                    // Same rule as the disk list.
                    if (!networkCounters.Any(x => x.InstanceName == Name))
                    {
                        NetworkCounter item = new NetworkCounter
                        {
                            InstanceName = Name,
                            NetworkUpload = new PerformanceCounter("Network Interface", "Bytes Sent/sec", Name),
                            NetworkDownload = new PerformanceCounter("Network Interface", "Bytes Received/sec", Name),
                            NetworkBandwidth = new PerformanceCounter("Network Interface", "Current Bandwidth", Name),
                        };
                        networkCounters.Add(item);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
            }
        }

        /// <summary>
        /// Returns the Description of each adapter that meets three conditions. It must be either
        /// an Ethernet adapter that is Up or a Wireless80211 adapter in any status. It must have at
        /// least one gateway, and an IPv4 unicast address whose preferred lifetime is not
        /// 4294967295 (uint.MaxValue).
        /// </summary>
        public static List<string> GetMainNetwork()
        {
            var result = new List<string>();

            try
            {
                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (var netI in networkInterfaces)
                {
                    if ((netI.NetworkInterfaceType == NetworkInterfaceType.Ethernet && netI.OperationalStatus == OperationalStatus.Up)
                        || netI.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {
                        // The Where predicate ignores the address itself: it keeps every unicast
                        // address when the adapter has any gateway, and none otherwise.
                        var r = netI.GetIPProperties().UnicastAddresses.Where(x => netI.GetIPProperties().GatewayAddresses.Count > 0);
                        foreach (var item in r)
                        {
                            if ((item.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                                && item.AddressPreferredLifetime != 4294967295)
                            {
                                // Adds the description once per qualifying address, so an adapter
                                // with two matching IPv4 addresses appears twice.
                                result.Add(netI.Description);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
            }

            return result;
        }

        /// <summary>
        /// Rewrites an adapter description into the form used for Network Interface counter
        /// instance names. Backslash, slash and # become underscores, and parentheses become square
        /// brackets, so "Adapter (2) #1" becomes "Adapter [2] _1". A null input throws inside the
        /// try and yields an empty string.
        /// </summary>
        public static string ConvertNetworkCard(string networkCard)
        {
            string result = string.Empty;
            try
            {
                networkCard = networkCard.Replace("\\", "_");
                networkCard = networkCard.Replace("/", "_");
                networkCard = networkCard.Replace("(", "[");
                networkCard = networkCard.Replace(")", "]");
                networkCard = networkCard.Replace("#", "_");

                result = networkCard;
            }
            catch (System.Exception ex)
            {
                Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
            }
            return result;
        }


        /// <summary>
        /// Measures one adapter's utilization in percent by sampling for about one second (ten
        /// sleeps of 100 ms), blocking the calling thread. The name gets the same rewrite as
        /// ConvertNetworkCard but outside any try. A null name, or one with no matching counter
        /// instance, throws to the caller.
        /// </summary>
        public static double GetNetworkUtilization(string networkCard)
        {
            networkCard = networkCard.Replace("\\", "_");
            networkCard = networkCard.Replace("/", "_");
            networkCard = networkCard.Replace("(", "[");
            networkCard = networkCard.Replace(")", "]");
            networkCard = networkCard.Replace("#", "_");

            float MaxBandwidth;
            // Current Bandwidth is read once and taken as the link capacity in bits per second.
            using (PerformanceCounter Bandwidth = new PerformanceCounter("Network Interface", "Current Bandwidth", networkCard))
                MaxBandwidth = Bandwidth.NextValue();

            float upload = 0;
            float download = 0;

            using (PerformanceCounter uploadSpeed = new PerformanceCounter("Network Interface", "Bytes Sent/sec", networkCard))
            using (PerformanceCounter downloadSpeed = new PerformanceCounter("Network Interface", "Bytes Received/sec", networkCard))
            {
                // A rate counter's first reading is 0, so both are read once first. Then ten
                // samples 100 ms apart are summed; dividing by MaxBandwidth * 10 below averages
                // them.
                uploadSpeed.NextValue();
                downloadSpeed.NextValue();
                for (int i = 0; i < 10; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    upload += uploadSpeed.NextValue();
                    download += downloadSpeed.NextValue();
                }
            }

            var UP = upload;
            var DN = download;

            // Bytes are multiplied by 8 to get bits, and the ten-sample sums are averaged through
            // MaxBandwidth * 10. Example: upload samples summing to 5000000 with no download on a
            // 100000000 bit/s link give 40000000 / 1000000000 * 100 = 4 percent. With MaxBandwidth
            // 0 the float division yields Infinity or NaN instead of throwing.
            var networkUtilization = (8 * (UP + DN)) / (MaxBandwidth * 10) * 100;

            return networkUtilization;
        }


        /// <summary>
        /// Layout state for one info window: its rectangle, which figure it shows, and collapsed
        /// and visible flags. The type and rectangle come from the constructor, and isVisible
        /// starts true.
        /// </summary>
        public class SystemInfowindowData
        {
            public Rect WindowRect;
            public SystemInfoType systemInfoType = SystemInfoType.None;
            public bool isCollapse;
            public bool isVisible = true;

            public SystemInfowindowData(SystemInfoType InfoType, Rect rect)
            {
                systemInfoType = InfoType;
                WindowRect = rect;
            }
        }

        /// <summary>
        /// Both values are in GiB, as filled by GetMemoryUsage.
        /// </summary>
        public class MemoryUsage
        {
            public double TotalPhysicalMemory;
            public double AvailablePhysicalMemory;

        }
        /// <summary>
        /// Read and Write are in KB per second, and DiskTime holds the raw % Disk Time reading.
        /// </summary>
        public class DiskUsage
        {
            public string Name = "";
            public double Read;
            public double Write;
            public double DiskTime;
        }

        /// <summary>
        /// Counter set for one PhysicalDisk instance. InstanceName is the key used to detect added
        /// and removed disks.
        /// </summary>
        public class DiskCounter
        {
            public string InstanceName;
            public PerformanceCounter diskCounter_Read;
            public PerformanceCounter diskCounter_Write;
            public PerformanceCounter diskCounter_DiskTime;
        }

        public class NetworkUsage
        {
            public string Name;
            public double Upload;
            public double Download;
            public double Bandwidth;

            /// <summary>
            /// Example: Upload 100 and Download 400 against Bandwidth 10000 give (500 * 8) / 10000
            /// * 100 = 40. All zeros give 0/0 = NaN, which becomes 0. Zero bandwidth with traffic
            /// gives Infinity, which passes the NaN test and is returned.
            /// </summary>
            public double GetNetworkUtilization()
            {
                double i = 0;
                try
                {
                    var v = (((this.Download + this.Upload) * 8) / this.Bandwidth) * 100;
                    if (!double.IsNaN(v))
                    {
                        i = v;
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.WriteLog(LogType.ERROR_LOG, $"Error : {ex}");
                }

                return i;
            }
        }

        /// <summary>
        /// Counter set for one Network Interface instance, keyed by InstanceName like DiskCounter.
        /// </summary>
        public class NetworkCounter
        {
            public string InstanceName;
            public PerformanceCounter NetworkUpload;
            public PerformanceCounter NetworkDownload;
            public PerformanceCounter NetworkBandwidth;
        }

        /// <summary>
        /// Selects which figure a SystemInfowindowData window shows; None is the field's initial
        /// value.
        /// </summary>
        public enum SystemInfoType
        {
            None,
            CPU,
            RAM,
            DISK,
            NET,
        }
    }
}
