using System;
using System.Windows.Forms;
using System.IO;

namespace Ixnelix
{
	/// <summary>
	/// Summary description for Paths.
	/// </summary>
	public class Paths
	{
		
		public static string UserDataPath
		{
			get
			{
				// Drops the last path segment, e.g. C:\Data\App\1.0 becomes C:\Data\App; with no
				// backslash the whole path is kept.
				int index = Application.UserAppDataPath.LastIndexOf('\\');
				if(index < 0)
					return Application.UserAppDataPath;
				return Application.UserAppDataPath.Substring(0, index);
			}
		}
		
		/// <summary>
		/// Appended with no separator, so a non-empty value must start with a backslash.
		/// </summary>
		public static string ProfileDir = "";
		public static string ConfigFileName = "Ixnelix.config";

		public static string Directory {
			get
			{
				return UserDataPath + ProfileDir;
			}
		}

		public static string Settings {
			get
			{
				return UserDataPath + ProfileDir + @"\" + ConfigFileName;
			}
		}
		public static string NoSyncList {
			get
			{
				return UserDataPath + ProfileDir + @"\NoSyncList.txt";
			}
		}
		public static string LocalSet {
			get
			{
				return UserDataPath + ProfileDir + @"\LocalSet.xml";
			}
		}
		public static string BackupSet {
			get
			{
				return UserDataPath + ProfileDir + @"\BackupSet.xml";
			}
		}
		public static string LocalMaster {
			get
			{
				return UserDataPath + ProfileDir + @"\LocalMaster.xml";
			}
		}
		public static string ApplySet {
			get
			{
				return UserDataPath + ProfileDir + @"\ApplySet.xml";
			}
		}

		public static string LocalChangeSet {
			get
			{
				return UserDataPath + ProfileDir + @"\LocalChangeSet.xml";
			}
		}

		public static string RemoteChangeSet {
			get
			{
				return UserDataPath + ProfileDir + @"\RemoteChangeSet.xml";
			}
		}

		public static string SubmitChangeSet {
			get
			{
				return UserDataPath + ProfileDir + @"\SubmitChangeSet.xml";
			}
		}

		public static string MergeSet {
			get
			{
				return UserDataPath + ProfileDir + @"\MergeSet.xml";
			}
		}
		/// <summary>
		/// Return the relative file path without the extension.
		/// </summary>
		///
		/// <param name="root">Local root directory.</param>
		/// <param name="file">Local file.</param>
		///
		/// <returns>
		/// Returns a string representing the relative file path of the file
		/// without the extension.
		/// </returns>
		public static string RelativePathNoExt(string root, FileInfo file)
		{
			// Replace strips root wherever it occurs, not only as a prefix. Example: root C:\F and
			// file C:\F\a\b.url give \a\b, keeping the leading backslash.
			string relativeName = (file.FullName.Replace(root, ""));
			return relativeName.Substring(0, relativeName.Length - file.Extension.Length);
		}

		/// <summary>
		/// Return the file name without the extension.
		/// </summary>
		/// 
		/// <param name="file">File.</param>
		///
		/// <returns>
		/// Returns a string representing the file name without the extension.
		/// </returns>
		public static string FileNameNoExt(FileInfo file)
		{
			// Only the last extension is removed: a.b.url gives a.b.
			return file.Name.Substring(0, file.Name.Length - file.Extension.Length);
		}
	}
}
