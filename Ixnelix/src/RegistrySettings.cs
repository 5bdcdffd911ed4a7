/*
 * Reads and rewrites the current user's Favorites folder in the Explorer Shell Folders and User
 * Shell Folders keys, and adds or removes the AutoSync entry in the Run key. GetFavsFolder reads
 * only the Shell Folders value. SetFavsFolder(string) stores both original values in Properties
 * once before writing the new path into both keys.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Ixnelix
{
	/// <summary>
	/// The Windows settings the client reads and changes: the Favorites folder and the AutoSync start.
	/// </summary>
	public class RegistrySettings
	{
		private const string ShellFolders = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
		private const string UserShellFolders = @"Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders";
		private const string Run = @"Software\Microsoft\Windows\CurrentVersion\Run";
		private const string AutoSyncValue = "Ixnelix AutoSync";

		public static string GetFavsFolder()
		{
			return GetFavorites(ShellFolders);
		}

		private static string GetFavorites(string keyName)
		{
			RegistryKey k = Registry.CurrentUser.OpenSubKey(keyName);
			string favs = k.GetValue("Favorites").ToString();
			k.Close();
			return favs;
		}

		private static void SetFavorites(string keyName, string path)
		{
			// CreateSubKey opens the key for writing and creates it if it is absent.
			RegistryKey k = Registry.CurrentUser.CreateSubKey(keyName);
			k.SetValue("Favorites", path);
			k.Close();
		}

		/// <summary>
		/// Points the Favorites folder at path, keeping the first original folders for Restore.
		/// </summary>
		public static void SetFavsFolder(string path)
		{
			// Originals are saved only while OrigShellFolders is empty, so a later call keeps the
			// first values instead of saving a path this class wrote.
			if (Properties.Default.OrigShellFolders == string.Empty)
			{
				Properties.Default.OrigShellFolders = GetFavorites(ShellFolders);
				Properties.Default.OrigUserShellFolders = GetFavorites(UserShellFolders);
				Properties.Save();
			}
			SetFavsFolder(path, path);
		}

		public static void SetFavsFolder(string shellFolder, string userShellFolder)
		{
			SetFavorites(ShellFolders, shellFolder);
			SetFavorites(UserShellFolders, userShellFolder);
		}

		public static void AddAutoSync()
		{
			RegistryKey k = Registry.CurrentUser.CreateSubKey(Run);
			// The Run value launches DallaVia.exe from the program's own folder when the user logs
			// on.
			k.SetValue(AutoSyncValue, System.IO.Path.Combine(Application.StartupPath, "DallaVia.exe"));
			k.Close();
		}

		public static void RemoveAutoSync()
		{
			// CreateSubKey is used because it gives a writable key, which DeleteValue needs.
			RegistryKey k = Registry.CurrentUser.CreateSubKey(Run);
			// With false, an absent value is ignored instead of throwing.
			k.DeleteValue(AutoSyncValue, false);
			k.Close();
		}
	}
}
