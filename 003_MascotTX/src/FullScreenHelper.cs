/*
 * Hides helper windows while full screen is on and shows them again afterwards. Hiding refreshes
 * the shared SubWindowList from GetSubWindowList and marks each window that is visible; restoring
 * reuses that same list, so a hide call must come before its matching restore.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Mascot_TX
{
	class FullScreenHelper
	{
		public class SubWindowStatus
		{
			public Window SubWindow;

			/// <summary>
			/// Set only for windows that were visible at hide time; restoring shows exactly those.
			/// </summary>
			public bool isVisibleBeforeFullScreen;

			public SubWindowStatus(Window _window)
			{
				this.SubWindow = _window;
			}
		}


		public static List<SubWindowStatus> SubWindowList = new List<SubWindowStatus>();
		public static void SubWindowHandler(bool isHideSubWindow)
		{
			try
			{
				#region 會被藏起來的window
				if (isHideSubWindow)
				{
					SubWindowList = GetSubWindowList();

					//隱藏
					foreach (var item in SubWindowList)
					{
						if (item.SubWindow != null && item.SubWindow.IsVisible)
						{
							item.isVisibleBeforeFullScreen = true;
							item.SubWindow.Hide();
						}
					}
				}
				else
				{
					foreach (var item in SubWindowList)
					{
						if (item.SubWindow != null && item.isVisibleBeforeFullScreen)
						{
							item.SubWindow.Show();
						}
					}
				}
				#endregion
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
			}
}

		public static List<SubWindowStatus> GetSubWindowList()
		{
			var result = new List<SubWindowStatus>();

			return result;
		}
	}
}
