/*
 * Resolves file system paths for the mascot: it picks a random alarm sound, collects files by
 * extension under a folder tree, steps through static images, maps each animation action to a file
 * name, and grants the current user full control on a folder. GetSoundPath and GetStaticImage both
 * search folders under AppInfo.BaseDir, and GetStaticImage does so through
 * GetDirectoryFiles_Extensions. Every method catches its own exceptions, logs them and returns a
 * fallback value: an empty string, an empty or partly filled list, or false.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;

namespace Mascot_TX
{
	public class FilePathHelper
	{
		//音效
		public static string GetSoundPath(AnimationLayer layer, EventParameter eventParameter)
		{
			string result = "";
			try
			{
				// Only the Character layer with the Alarm action yields a sound; any other
				// combination returns the empty string without logging anything.
				if (layer == AnimationLayer.Character)
				{
					var action = eventParameter.AnimationGroupParameter.Character_Action;
					if (action == AnimationTag_Action.Alarm)
					{
						// Searches Sound\Alarm and all of its subfolders; the EndsWith filter is
						// case-sensitive, so a file ending in .WAV is not picked.
						var routes = Directory.GetFiles(
							Path.Combine(AppInfo.BaseDir, "Sound", "Alarm"), "*.*", SearchOption.AllDirectories)
							.Where(x => x.EndsWith(".wav")).ToArray();

						if (routes.Count() == 0)
						{
							Logger.WriteLog(LogType.ERROR_LOG, "Error : No acceptable file in the folder.");
						}
						else
						{
							// The modulo turns the random number into a valid index: with three
							// files and a random value of 47, 47 % 3 = 2 selects routes[2].
							int i = MathExtension.GetRandomValue(1, 100) % routes.Count();
							result = routes[i];
						}
					}
				}

			}
			catch (Exception ex)
			{
				// A missing Sound\Alarm folder or a null eventParameter ends up here, and the
				// empty string is returned.
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
			}

			return result;
		}

		//取得資料夾
		//example extension .jpg;.JPEG;.xaml
		public static List<string> GetDirectoryFiles_Extensions(string folderPath, List<string> Extensions)
		{
			var result = new List<string>();

			try
			{
				// The whole folder tree is listed again for each extension, so a file whose name
				// ends with two of the listed extensions is added once for each match; matching is
				// case-sensitive.
				foreach (var extension in Extensions)
				{
					string[] filePaths = new string[0];

					// A missing or unreadable folder is logged once per extension and adds
					// nothing, and the loop still goes on to the next extension.
					try
					{
						filePaths = Directory.GetFiles(
							folderPath, "*.*", SearchOption.AllDirectories)
							.Where(x => x.EndsWith(extension)).ToArray();
					}
					catch (Exception ex)
					{
						Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
					}

					foreach (var item in filePaths)
					{
						result.Add(item);
					}
				}


				// An empty result is only logged; callers get an empty list rather than null.
				if (result.Count() == 0)
				{
					Logger.log_error("Error : No acceptable file in the folder.", 0, System.Reflection.MethodBase.GetCurrentMethod());
				}
			}
			catch (Exception ex)
			{
				// Reached for example when Extensions is null; whatever was gathered before that
				// point is still returned.
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
			}


			return result;
		}

		//StaticImage
		public static string CurrentStaticImage = "";
		/// <summary>
		/// The static CurrentStaticImage holds the path returned last and is the anchor for
		/// relative moves: key O steps forward, P steps back, S returns it unchanged, E jumps to a
		/// random position, and any other key is logged and keeps the current position. On a call
		/// made while the field is empty, the first .png found is returned whatever the key.
		/// </summary>
		public static string GetStaticImage(string key)
		{
			string result = "";

			try
			{
				//Path
				var routes = GetDirectoryFiles_Extensions(Path.Combine(AppInfo.BaseDir, AppInfo.FolderName_StaticImage), new List<string> { ".png" });

				if (routes.Count > 0)
				{
					if (string.IsNullOrEmpty(CurrentStaticImage))
					{
						CurrentStaticImage = routes[0];
						return routes[0];
					}

					// IndexOf gives -1 when the remembered file is no longer in the folder; then O
					// lands on 0, and P lands on -2, which wraps to the last image.
					int index = routes.IndexOf(CurrentStaticImage);
					if (key.Equals("O"))
					{
						index++;
					}
					else if (key.Equals("S"))
					{
						return CurrentStaticImage;
					}
					else if (key.Equals("P"))
					{
						index--;
					}
					else if (key.Equals("E"))
					{
						index = MathExtension.GetRandomValue(0, routes.Count - 1);
					}
					else
						Logger.WriteLog(LogType.WARNING_LOG, "Unknown key : {0}", key);

					//Loop
					if (index < 0)
					{
						// Wraps around both ends: with three images and the current one at index
						// 2, O gives 3, which becomes 0; at index 0, P gives -1, which becomes 2.
						index = routes.Count - 1;
					}
					else if (index >= routes.Count)
					{
						index = 0;
					}
					result = routes[index];
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
			}

			// Also reached when the folder holds no .png or an exception occurred, which clears
			// the remembered image so the next call starts again from the first file.
			CurrentStaticImage = result;

			return result;
		}



		/// <summary>
		/// Returns a bare file name with no folder part. Parameter matters only for Minimized and
		/// Minimized_Revert, where "Role" and "Effect" select different files; any other value
		/// leaves the result empty, as does any action without a case.
		/// </summary>
		public static string ConvertActionPath(AnimationGroup animationGroup, string Parameter)
		{
			string path = "";

			try
			{
				//action folder mapping
				switch (animationGroup.Character_Action)
				{
					case AnimationTag_Action.Appear:
						path = "Basic_1.dll";
						break;
					case AnimationTag_Action.Disappear:
						path = "Basic_2.dll";
						break;
					case AnimationTag_Action.HitTheWall_Left:
						path = "Basic_3.dll";
						break;
					case AnimationTag_Action.HitTheWall_Right:
						path = "Basic_4.dll";
						break;
					case AnimationTag_Action.Sit:
						path = "Basic_5.dll";
						break;
					case AnimationTag_Action.Stand:
						path = "Basic_6.dll";
						break;
					case AnimationTag_Action.Walk_Left:
						path = "Basic_7.dll";
						break;
					case AnimationTag_Action.Walk_Right:
						path = "Basic_8.dll";
						break;
					case AnimationTag_Action.Alarm:
						path = "Event_1.dll";
						break;
					case AnimationTag_Action.Charging:
						path = "Event_2.dll";
						break;
					case AnimationTag_Action.FullPower:
						path = "Event_3.dll";
						break;
					case AnimationTag_Action.LowPower:
						path = "Event_4.dll";
						break;
					case AnimationTag_Action.Hot:
						path = "Event_5.dll";
						break;
					case AnimationTag_Action.OClock:
						path = "Event_6.dll";
						break;
					case AnimationTag_Action.Play:
						path = "Event_7.dll";
						break;
					case AnimationTag_Action.Sit_Interactive:
						path = "InteractiveSit_1.dll";
						break;
					case AnimationTag_Action.Bow:
						path = "InteractiveStand_1.dll";
						break;
					case AnimationTag_Action.Cute:
						path = "InteractiveStand_2.dll";
						break;
					case AnimationTag_Action.Ramen:
						path = "RandomSit_1.dll";
						break;
					case AnimationTag_Action.Read:
						path = "RandomSit_2.dll";
						break;
					case AnimationTag_Action.Tea:
						path = "RandomSit_3.dll";
						break;
					case AnimationTag_Action.Dance:
						path = "RandomStand_1.dll";
						break;
					case AnimationTag_Action.Stepping_Left:
						path = "RandomStand_2.dll";
						break;
					case AnimationTag_Action.Stepping_Right:
						path = "RandomStand_3.dll";
						break;
					case AnimationTag_Action.NewYear_HappyNewYear:
						path = "FNewYear_1.dll";
						break;
					case AnimationTag_Action.NewYear_Firecracker:
						path = "FNewYear_2.dll";
						break;
					case AnimationTag_Action.NewYear_RedEnvelope:
						path = "FNewYear_3.dll";
						break;
					case AnimationTag_Action.NewYear_DragonDance:
						path = "FNewYear_4.dll";
						break;
					case AnimationTag_Action.LanternFestival_RiceBall:
						path = "FLantern_1.dll";
						break;
					case AnimationTag_Action.LanternFestival_Lantern:
						path = "FLantern_2.dll";
						break;
					case AnimationTag_Action.Minimized:
						if (Parameter == "Role")
							path = "Simple_1.dll";
						else if (Parameter == "Effect")
							path = "Simple_2.dll";
						break;
					case AnimationTag_Action.Minimized_Simple:
						path = "Simple_3.dll";
						break;
					case AnimationTag_Action.Minimized_Revert:
						if (Parameter == "Role")
							path = "Simple_4.dll";
						else if (Parameter == "Effect")
							path = "Simple_5.dll";
						break;
					case AnimationTag_Action.Minimized_Simple_Revert:
						path = "Simple_6.dll";
						break;
					case AnimationTag_Action.Simple_Info:
						path = "Simple_7.dll";
						break;
					case AnimationTag_Action.Simple_Info_Revert:
						path = "Simple_8.dll";
						break;
					case AnimationTag_Action.WalkAround_Up:
						path = "WalkAround_1.dll";
						break;
					case AnimationTag_Action.WalkAround_RU:
						path = "WalkAround_2.dll";
						break;
					// Right and Right_Run share the Stepping_Right file, and the Left pair below
					// likewise shares the Stepping_Left file.
					case AnimationTag_Action.WalkAround_Right:
					case AnimationTag_Action.WalkAround_Right_Run:
						path = "RandomStand_3.dll";
						break;
					case AnimationTag_Action.WalkAround_RD:
						path = "WalkAround_3.dll";
						break;
					case AnimationTag_Action.WalkAround_Down:
						path = "WalkAround_4.dll";
						break;
					case AnimationTag_Action.WalkAround_LD:
						path = "WalkAround_5.dll";
						break;
					case AnimationTag_Action.WalkAround_Left:
					case AnimationTag_Action.WalkAround_Left_Run:
						path = "RandomStand_2.dll";
						break;
					case AnimationTag_Action.WalkAround_LU:
						path = "WalkAround_6.dll";
						break;
					case AnimationTag_Action.FallOver_L:
						path = "InteractiveStand_3.dll";
						break;
					case AnimationTag_Action.FallOver_R:
						path = "InteractiveStand_4.dll";
						break;
					case AnimationTag_Action.LookBack_L:
						path = "InteractiveStand_5.dll";
						break;
					case AnimationTag_Action.LookBack_R:
						path = "InteractiveStand_6.dll";
						break;
					case AnimationTag_Action.PattingHead_L:
						path = "InteractiveStand_7.dll";
						break;
					case AnimationTag_Action.PattingHead_R:
						path = "InteractiveStand_8.dll";
						break;
					case AnimationTag_Action.ChildrensDay_Title:
						path = "FChildren_1.dll";
						break;
					case AnimationTag_Action.ChildrensDay_NoTitle:
						path = "FChildren_2.dll";
						break;
					case AnimationTag_Action.LaborDay_Title:
						path = "FLabor_1.dll";
						break;
					case AnimationTag_Action.LaborDay_NoTitle:
						path = "FLabor_2.dll";
						break;
					case AnimationTag_Action.DragonBoat:
						path = "FDragonBoat_1.dll";
						break;
					case AnimationTag_Action.Drumming:
						path = "FDragonBoat_2.dll";
						break;
					case AnimationTag_Action.ChineseValentinesDay_Title:
						path = "FChineseValentines_1.dll";
						break;
					case AnimationTag_Action.ChineseValentinesDay_NoTitle:
						path = "FChineseValentines_2.dll";
						break;
					case AnimationTag_Action.MoonFestival_Title:
						path = "FMoon_1.dll";
						break;
					case AnimationTag_Action.MoonFestival_NoTitle:
						path = "FMoon_2.dll";
						break;
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());
			}

			return path;
		}


		//資料夾權限
		public static bool GrandAccess(string fullPath)
		{
			// Adds an Allow rule giving the current Windows user FullControl on the folder;
			// ObjectInherit and ContainerInherit extend it to files and subfolders, while
			// NoPropagateInherit limits that inheritance to the folder's direct children.
			try
			{
				DirectoryInfo dInfo = new DirectoryInfo(fullPath);
				System.Security.AccessControl.DirectorySecurity dSecurity = dInfo.GetAccessControl();
				dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().User, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.InheritanceFlags.ObjectInherit | System.Security.AccessControl.InheritanceFlags.ContainerInherit, System.Security.AccessControl.PropagationFlags.NoPropagateInherit, System.Security.AccessControl.AccessControlType.Allow));
				// The rule exists only in the in-memory DirectorySecurity until SetAccessControl
				// writes it back; a missing folder or no right to change its access list throws,
				// and the method returns false.
				dInfo.SetAccessControl(dSecurity);
			}
			catch (Exception ex)
			{
				Logger.WriteLog(LogType.ERROR_LOG, "Error : {0}", ex.ToString());

				return false;
			}

			return true;
		}
	}
}
