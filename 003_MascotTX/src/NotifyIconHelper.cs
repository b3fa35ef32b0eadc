using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Mascot_TX
{
    /// <summary>
    /// The tray icon. Right click opens MainWindow's "NotifyIconMenu", left click brings the
    /// mascot back to the cursor.
    /// </summary>
    public class NotifyIconHelper : IDisposable
    {
        /// <summary>
        /// Window message the mascot window answers with FindMascot; a second instance sends the
        /// same message (MutexHelper.FindMascot).
        /// </summary>
        private const int WM_FINDMASCOT = 0x1221;

        public System.Windows.Forms.NotifyIcon nIcon;

        private readonly Window ownerWindow;

        private ContextMenu trayMenu;

        private MenuItem findTXItem;

        private List<object> itemsBeforeFindTX = new List<object>();

        /// <summary>
        /// Called from the MainWindow constructor after InitializeComponent, so the resources exist
        /// but the window has no handle yet.
        /// </summary>
        public NotifyIconHelper(Window owner)
        {
            ownerWindow = owner;
            nIcon = new System.Windows.Forms.NotifyIcon();
            try
            {
                // The tray shares the window's menu instance, so the removals Window_Loaded makes
                // apply here too. The window removes FindTX whenever the mascot itself is
                // right-clicked, so it is remembered now and put back before the tray opens the
                // menu.
                MainWindow mainWindow = (MainWindow)owner;
                if (mainWindow.RightClickMenu == null)
                {
                    mainWindow.RightClickMenu = (ContextMenu)owner.FindResource("NotifyIconMenu");
                }
                trayMenu = mainWindow.RightClickMenu;
                findTXItem = trayMenu.Items.OfType<MenuItem>().FirstOrDefault(item => item.Name == "FindTX");
                itemsBeforeFindTX = trayMenu.Items.Cast<object>().TakeWhile(item => item != findTXItem).ToList();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }

            try
            {
                nIcon.Text = owner.FindResource("String_Appname").ToString();
                nIcon.MouseClick += NotifyIcon_MouseClick;
                nIcon.Icon = new System.Drawing.Icon(AppInfo.Path_RootIcon, System.Windows.Forms.SystemInformation.SmallIconSize);
                nIcon.Visible = true;
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        private void NotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            try
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    WinApiHelper.SendMessage(new WindowInteropHelper(ownerWindow).Handle, WM_FINDMASCOT, IntPtr.Zero, IntPtr.Zero);
                }
                else if (e.Button == System.Windows.Forms.MouseButtons.Right && trayMenu != null)
                {
                    if (findTXItem != null && !trayMenu.Items.Contains(findTXItem))
                    {
                        trayMenu.Items.Insert(itemsBeforeFindTX.Count(item => trayMenu.Items.Contains(item)), findTXItem);
                    }
                    trayMenu.IsOpen = true;

                    // The menu's popup must own the foreground, or a click elsewhere would not
                    // close it.
                    HwndSource source = PresentationSource.FromVisual(trayMenu) as HwndSource;
                    if (source != null)
                    {
                        WinApiHelper.SetForegroundWindow(source.Handle);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Removes the item with the given name from the menu or one of its submenus. Does nothing
        /// when no item has that name.
        /// </summary>
        public static void RemoveContextMenuItem(ContextMenu menu, string name)
        {
            try
            {
                RemoveItem(menu, name);
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }

        private static bool RemoveItem(ItemsControl parent, string name)
        {
            foreach (object item in parent.Items)
            {
                if (item is FrameworkElement element && element.Name == name)
                {
                    parent.Items.Remove(item);
                    return true;
                }
                if (item is ItemsControl child && RemoveItem(child, name))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hides the icon before disposing it, so it leaves the tray at once rather than when the
        /// mouse next passes over it.
        /// </summary>
        public void Dispose()
        {
            try
            {
                nIcon.Visible = false;
                nIcon.Dispose();
            }
            catch (Exception ex)
            {
                Logger.log_error("Error : " + ex.ToString(), 0, MethodBase.GetCurrentMethod());
            }
        }
    }
}
