/*
 * Checks the service for a newer program version, lets the user download it, and installs it
 * through a generated batch script. CheckProgramUpdate first deletes update folders at or below
 * the running version, then queries the service inside a session that is ended even on failure,
 * and then shows the download dialog. After a successful download, InstallUpdate writes
 * runupdate.cmd into that version's folder under AppPaths.UpdateRoot. The script runs the setup
 * file and then restarts the app with its current arguments. GetSetupFileName rejects file names
 * that resolve outside that folder.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Velrotra.Smart.WinForms
{
	class UpdateManager
	{
		private const string c_UpdateCmdFile = "runupdate.cmd";

		public static bool CheckProgramUpdate(IWin32Window owner, SmartServiceAgent serviceAgent, out bool obsolete)
		{
			bool updateAvailable;
			UpdateInfo update;
			using(new WaitCursor())
			{
				AppVersion curVersion = new AppVersion(System.Reflection.Assembly.GetEntryAssembly().GetName().Version);
				RemoveOldUpdates(curVersion);
				ISmart service = serviceAgent.StartSession();
				try
				{
					updateAvailable = service.CheckForUpdate(curVersion, out update);
				}
				finally
				{
					serviceAgent.EndSession();
				}
			}
			obsolete = false;
			if(updateAvailable)
			{
				if(DownloadUpdate.ExecuteDlg(owner, serviceAgent, update))
				{
					InstallUpdate(update);
					return true;
				}
				// Reached only when the download dialog returns false, so the caller learns
				// whether the skipped update was required.
				obsolete = update.Required;
			}
			return false;
		}

		public static string GetUpdatePath(UpdateInfo update)
		{
			return Path.Combine(AppPaths.UpdateRoot, update.Version.ToString());
		}

		public static string GetSetupFileName(UpdateInfo update)
		{
			string updatePath = GetUpdatePath(update);
			string setupFileName = Path.Combine(updatePath, update.FileName);
			// The trailing separator stops a sibling folder with the same prefix from passing, for
			// example a file under ...\1.20\ when the folder is ...\1.2\.
			string fullUpdatePath = Path.GetFullPath(updatePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			if(!Path.GetFullPath(setupFileName).StartsWith(fullUpdatePath, StringComparison.OrdinalIgnoreCase))
				throw new InvalidDataException("The update file name must refer to a file inside the update folder.");
			return setupFileName;
		}

		static string QuoteForCmdLine(string str)
		{
			// Quotes the string only when it contains a space or a cmd metacharacter. Any other
			// string passes through unchanged.
			if(str.IndexOfAny(new char[] { ' ', '&', '|', '<', '>', '^' }) >= 0)
				return '"' + str + '"';
			return str;
		}

		public static void InstallUpdate(UpdateInfo update)
		{
			string cmdFileName = Path.Combine(GetUpdatePath(update), c_UpdateCmdFile);
			using(FileStream s = new FileStream(cmdFileName, FileMode.Create, FileAccess.Write))
			using(StreamWriter w = new StreamWriter(s, Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage)))
			{
				string appFileName = Process.GetCurrentProcess().MainModule.FileName;
				w.WriteLine(QuoteForCmdLine(GetSetupFileName(update)));
				w.Write("cd /d ");
				w.WriteLine(Path.GetDirectoryName(appFileName));
				// The empty quoted string is the window title, so start does not take a quoted
				// program name as the title.
				w.Write("start \"\" ");
				w.Write(QuoteForCmdLine(Path.GetFileName(appFileName)));
				string[] args = Environment.GetCommandLineArgs();
				// The loop starts at 1 because args[0] is the program itself.
				for(int i = 1; i < args.Length; i++)
				{
					w.Write(' ');
					w.Write(QuoteForCmdLine(args[i]));
				}
				w.WriteLine();
			}
			Process.Start(new ProcessStartInfo(cmdFileName) { WindowStyle = ProcessWindowStyle.Hidden, UseShellExecute = true });
		}

		public static void RemoveOldUpdates(AppVersion curVersion)
		{
			if(!Directory.Exists(AppPaths.UpdateRoot)) return;
			AppVersion version;
			foreach(string d in Directory.EnumerateDirectories(AppPaths.UpdateRoot))
				if(AppVersion.TryParse(Path.GetFileName(d), out version))
					try
					{
						// Folders with unparsable names are kept. An IOException, such as a locked
						// folder, leaves that folder in place without stopping the update check.
						if(version <= curVersion)
							Directory.Delete(d, true);
					}
					catch(IOException)
					{
					}
		}
	}
}
