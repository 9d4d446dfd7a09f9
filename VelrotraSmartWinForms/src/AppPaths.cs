/*
 * Builds the application's per-user folder paths by joining the roaming or the local
 * application-data folder with a fixed relative subfolder.
 */
using System;
using System.IO;

namespace Velrotra.Smart.WinForms
	{
	public class AppPaths
		{
		private const string c_AppFolder = "Orinex\\Smart";
		private const string c_UpdateFolder = "Updates";

		public static string AppDataPath
			{
			get
				{
				string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				return Path.Combine(dataPath, c_AppFolder);
				}
			}

		public static string LocalAppDataPath
			{
			get
				{
				string dataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
				return Path.Combine(dataPath, c_AppFolder);
				}
			}

		public static string UpdateRoot
			{
			get
				{
				// Updates sit under the local folder, not the roaming one, as a subfolder of
				// LocalAppDataPath.
				return Path.Combine(LocalAppDataPath, c_UpdateFolder);
				}
			}
		}
	}
