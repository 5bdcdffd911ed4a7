/*
 * Mirrors a folder of .url shortcut files as a FavData dataset of favorite and directory rows, and
 * writes such rows back to disk. Create walks the folder recursively, turning each folder and .url
 * file into a row marked ToAdd and skipping entries on the private list. Load reads a set from XML
 * and strips its private rows, and Save writes the set back. The static helpers work on the set
 * files named in Paths: they remove private or given entries from stored sets, apply a change set
 * to the favorites folder, empty that folder, and restore it from a backup. Rows are keyed by
 * directory plus name, and every lookup depends on the same backslash-separated relative path
 * form.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using Ixnelix.Remote;

namespace Ixnelix
{
	public class FavSet
	{
		public FavSet(Ixnelix.Remote.FavData favData)
		{
			// The set works on a copy of the passed dataset, so edits to this set leave the
			// caller's rows untouched.
			_favData = (Ixnelix.Remote.FavData)favData.Copy();
		}
		public FavSet() {}
		public FavSet(ProgressStepDelegate step) : this()
		{
			// The callback is invoked with an empty string once per file or folder visited while
			// scanning, so a caller can advance a progress display.
			_step = step;
		}

		private string GetUrlFromFile(string filePath)
		{
			return  Ixnelix.IniFile.ReadValue("InternetShortcut", "URL", filePath);
		}

		public void Create(string rootDir)
		{
			// Passing false makes the scan load the private list and leave out every matching file
			// and folder.
			CreateFromDirectory(this.Favorites, this.Directories, rootDir, rootDir, false);
		}

		public void Load(string setPath)
		{
			DateTime startTime = DateTime.Now;
			_favData.ReadXml(setPath);
			// The private rows are gathered into a list first and removed afterwards, because
			// removing rows while enumerating the table would break the enumeration.
			foreach (DataRow removeRow in PrivateRows())
			{
				removeRow.Table.Rows.Remove(removeRow);
			}

			Trace.WriteLine("Set Loaded:" + DateTime.Now.Subtract(startTime));
		}

		/// <summary>
		/// The favorites and directories of this set that the NoSyncList keeps private.
		/// </summary>
		public ArrayList PrivateRows()
		{
			// Files and directories get separate Privates instances, so each check uses its own
			// list.
			Privates filePrivates = new Privates();
			Privates dirPrivates = new Privates();
			filePrivates.LoadFiles();
			dirPrivates.LoadDirs();

			ArrayList rows = new ArrayList();
			// When both lists are empty, no rows are scanned and the result is an empty list.
			if (filePrivates.Count > 0 || dirPrivates.Count > 0)
			{
				foreach (FavData.FavoriteRow row in _favData.Favorite)
				{
					// A leading '\' is added to the favorite's directory to match the private-list
					// form; a favorite counts as private either by its own path or by sitting in a
					// private directory.
					if (filePrivates.Contains("\\" + row.Directory + row.FavName)
						|| dirPrivates.ContainsDirectory("\\" + row.Directory))
					{
						rows.Add(row);
					}
				}
				foreach (FavData.DirectoryRow row in _favData.Directory)
				{
					if (dirPrivates.ContainsDirectory(row.Directory))
					{
						rows.Add(row);
					}
				}
			}
			return rows;
		}

		public void RemoveDeleted()
		{
			ArrayList deletes = new ArrayList();
			foreach (FavData.FavoriteRow row in _favData.Favorite)
			{
				// Rows are collected first and removed after the loop, since the table must not
				// change while it is being enumerated.
				if (row.Status == (int)ChangeStatus.ToDelete)
				{
					deletes.Add(row);
				}
			}
			foreach (FavData.FavoriteRow row in deletes)
			{
				this.FavData.Favorite.RemoveFavoriteRow(row);
			}
		}

		public static FavSet RemovePrivatesFromLocalSet()
		{
			// Rewrites the stored local set without private entries and returns it, or returns
			// null when no local set file exists.
			FavSet localSet = new FavSet();
			if (!File.Exists(Paths.LocalSet))
			{
				Logger.Log.Info("LocalSet not found at path: " + Paths.LocalSet);
				return null;
			}
			localSet.Load(Paths.LocalSet);
			
			Privates privates = new Privates();
			privates.LoadFiles();
			privates.LoadDirs();
			
			ArrayList removeArray = new ArrayList();
			// In GUI mode each directory entry (ending in '\') is expanded into every directory
			// row and favorite whose path starts with it, e.g. "\Work\" also catches "\Work\Old\"
			// and favorite "\Work\Old\link"; file entries are taken as they are.
			if (Program.RunMode == ProgramMode.GUIMode)
			{
				// remove all subsets of directories
				foreach (string skip in privates)
				{
					if (skip[skip.Length - 1] == '\\')
					{
						foreach (FavData.DirectoryRow dirRow in localSet.Directories)
						{
							if (dirRow.Directory.IndexOf(skip) == 0)
							{
								removeArray.Add(dirRow.Directory);
							}
						}
						foreach (FavData.FavoriteRow favRow in localSet.Favorites)
						{
							string favName = '\\' + favRow.Directory;
							if (favName.IndexOf(skip) == 0)
							{
								removeArray.Add(favName + favRow.FavName);
							}
						}
						continue;
					}
					removeArray.Add(skip);
				}
			}
			else
			{
				// simple mode
				removeArray = (ArrayList) privates.Clone();
			}

			foreach (string skip in removeArray)
			{
				// file path comes indexed at 0 while directory begins with "\"
				if (skip[skip.Length - 1] == '\\')
				{
					// directory
					string fullDir = skip.Substring(0, skip.Length - 1);
					// For a directory entry such as "\A\B\", the trailing '\' is cut to find the
					// last segment "B", and the row keyed by ("\A\B\", "B") is removed; an entry
					// with no inner '\' is skipped.
					int index = fullDir.LastIndexOf('\\');
					if (index >= 0)
					{
						string dirName = fullDir.Substring(index + 1);
						fullDir += '\\';
						FavData.DirectoryRow removeRow = localSet.Directories.FindByDirectoryDirName(fullDir, dirName);
						if (removeRow != null)
						{
							localSet.Directories.RemoveDirectoryRow(removeRow);
						}
					}
				}
				else
				{
					// file
					int index = skip.LastIndexOf('\\');
					// For a file entry such as "\A\B\link", index is 4, giving directory "A\B\"
					// and name "link" for the key lookup; a missing row is ignored.
					if (index >= 0)
					{
						string dir = skip.Substring(1, index); // no need for leading '\'
						string favName = skip.Substring(index + 1);
						FavData.FavoriteRow favRow = localSet.Favorites.FindByDirectoryFavName(dir, favName);
						if (favRow != null)
						{
							localSet.Favorites.RemoveFavoriteRow(favRow);
						}
					}
				}
			}
			localSet.Save(Paths.LocalSet);
			return localSet;
		}

		/// <summary>
		/// Applies the same key-based removal to the stored master set for the given entries; if
		/// that file is absent it only logs.
		/// </summary>
		public static void RemoveFromMaster(ArrayList toRemove)
		{
			FavSet masterSet = new FavSet();
			if (!File.Exists(Paths.LocalMaster))
			{
				Logger.Log.Info("LocalMaster not found at path: " + Paths.LocalMaster);
				return;
			}
			masterSet.Load(Paths.LocalMaster);

			foreach (string skip in toRemove)
			{
				// file path comes indexed at 0 while directory begins with "\"
				if (skip[skip.Length - 1] == '\\')
				{
					// directory
					string fullDir = skip.Substring(0, skip.Length - 1);
					int index = fullDir.LastIndexOf('\\');
					if (index >= 0)
					{
						string dirName = fullDir.Substring(index + 1);
						fullDir += '\\';
						FavData.DirectoryRow removeRow = masterSet.Directories.FindByDirectoryDirName(fullDir, dirName);
						if (removeRow != null)
						{
							masterSet.Directories.RemoveDirectoryRow(removeRow);
						}
					}
				}
				else
				{
					// file
					int index = skip.LastIndexOf('\\');
					if (index >= 0)
					{
						string dir = skip.Substring(1, index); // no need for leading '\'
						string favName = skip.Substring(index + 1);
						FavData.FavoriteRow favRow = masterSet.Favorites.FindByDirectoryFavName(dir, favName);
						if (favRow != null)
						{
							masterSet.Favorites.RemoveFavoriteRow(favRow);
						}
					}
				}
			}
			masterSet.Save(Paths.LocalMaster);
		}

		public void Save(string setPath)
		{
			_favData.WriteXml(setPath);
		}

		/// <summary>
		/// Adds rows for the subdirectories and .url files under path, recursing into kept folders,
		/// and returns the count of non-private .url files found in the subtree, including ones
		/// dropped as duplicates. When loadPrivates is false the private list is loaded afresh at
		/// every level and matching entries are skipped; when true, everything is kept.
		/// </summary>
		private int CreateFromDirectory(
			FavData.FavoriteDataTable table, 
			FavData.DirectoryDataTable dirTable, 
			string root,
			string path,
			bool loadPrivates)
		{
			path = path.TrimEnd('\\');
			DirectoryInfo dirInfo = new DirectoryInfo(path);
			System.IO.FileSystemInfo[] items = dirInfo.GetFileSystemInfos("*.*");
			int counter = 0;
			
			Privates privates = new Privates();
			if (!loadPrivates)
			{
				privates.LoadFilesAndDirs();
			}
			bool hasTrailingSpaces = false;

			foreach (System.IO.FileSystemInfo item in items)
			{
				if (_step != null) {_step(String.Empty);}

				if (item is DirectoryInfo)
				{
					// The folder's path relative to root, with '\' separators and a trailing '\',
					// is the form the private list uses for directories.
					if (loadPrivates || !privates.ContainsDirectory(item.FullName.Replace(root, "").Replace(Path.DirectorySeparatorChar, '\\') + "\\"))
					{
						DirectoryInfo dir = (DirectoryInfo)item;
						Ixnelix.Remote.FavData.DirectoryRow row = dirTable.NewDirectoryRow();
						// The stored path starts and ends with '\' and includes the folder's own
						// name, while DirName holds that name alone; this pair is the key used by
						// FindByDirectoryDirName.
						row.Directory = "\\" + dir.Parent.FullName.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '\\') + "\\" + dir.Name + "\\";
						row.DirName = dir.Name;
						// The sub-second part of the write time is dropped, e.g. 10:15:30.742
						// becomes 10:15:30.
						DateTime setTime = new DateTime(dir.LastWriteTime.Year, 
							dir.LastWriteTime.Month, dir.LastWriteTime.Day, 
							dir.LastWriteTime.Hour, dir.LastWriteTime.Minute, dir.LastWriteTime.Second);
						row.SaveDate = setTime;
						row.Status = (int) ChangeStatus.ToAdd;
						dirTable.Rows.Add(row);
						// A private folder is skipped along with its whole subtree, since
						// recursion only happens for kept folders.
						counter += CreateFromDirectory(table, dirTable, root, item.FullName, loadPrivates);
					}
				}
				else if (item is FileInfo)
				{
					// Only .url files are read, compared case-insensitively; any other file is
					// ignored.
					if (item.Extension.ToLower() != ".url") continue;
					
					FileInfo info = (FileInfo)item;
					if (File.Exists(info.FullName))
					{
						// catches deleted files with the FileInfo
						if (loadPrivates || !privates.Contains(Paths.RelativePathNoExt(root, info)))
						{
							counter++;
							FavData.FavoriteRow row = table.NewFavoriteRow();
							row.Directory = info.DirectoryName.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '\\') + "\\";
							row.FavName = Paths.FileNameNoExt(info);
							// The URL comes from the InternetShortcut section, while UrlData keeps
							// the whole cleaned file text for CreateFav to write back.
							row.Url = Ixnelix.IniFile.ReadValue("InternetShortcut", "URL", info.FullName);
							string dataString = String.Empty;
							using (StreamReader reader = new StreamReader(info.FullName))
							{
								dataString = reader.ReadToEnd();
							}
							row.UrlData = Clean.String(dataString);
							DateTime setTime = new DateTime(info.LastWriteTime.Year, 
								info.LastWriteTime.Month, info.LastWriteTime.Day, 
								info.LastWriteTime.Hour, info.LastWriteTime.Minute, info.LastWriteTime.Second);
							row.SaveDate = setTime;
							row.Status = (int) ChangeStatus.ToAdd;
							// A row with the same directory and name already in the table is not
							// added again; the flag raises a warning after the loop, shown as a
							// message box in GUI mode.
							if (table.FindByDirectoryFavName(row.Directory, row.FavName) != null)
							{
								hasTrailingSpaces = true;
							}
							else
							{
								table.Rows.Add(row);
							}
						}
					}
				}
			}

			if (hasTrailingSpaces)
			{
				Logger.Log.Warn("One or more favorites with trailing spaces detected! ");
				if (Program.RunMode == ProgramMode.GUIMode)
				{
					MessageBox.Show("One or more favorites with trailing spaces detected! ",
						"Warning");
				}
			}
			return counter;
		}
		
		/// <summary>
		/// Each character not allowed in Windows file names is replaced with another, e.g. "a/b:c?"
		/// becomes "a_b=c~"; a double quote becomes two single quotes.
		/// </summary>
		internal static string CleanName(string name)
		{
			string[,] replacements = new string[9,2] {{"\\", "-"}, {"/", "_"}, {":", "="}, {"*", "+"},
						{"?", "~"}, {"\"", "''"}, {"<", "{"}, {">", "}"}, {"|", "!"}};
			for (int i = 0; i < replacements.GetLength(0); i++)
			{
				name = name.Replace(replacements[i,0], replacements[i,1]);
			}
			return name;
		}

		/// <summary>
		/// Applies a change set to the favorites folder in two passes, favorites first and then
		/// directories. It returns the names of rows skipped because their path exceeded 255
		/// characters. Because directories come second, a recursive directory delete also removes
		/// any favorite just written inside it.
		/// </summary>
		internal static ArrayList ApplyChanges(FavData localChangeSet, string rootPath)
		{
			ArrayList errorList = new ArrayList();
			ArrayList changedDirs = new ArrayList();
			rootPath = rootPath.TrimEnd('\\');
			
			// priority 0 : create new favorite files
			foreach (FavData.FavoriteRow row in localChangeSet.Favorite)
			{
				string cleanName = CleanName(row.FavName);
				string fullPath = rootPath + row.Directory + cleanName;
				// The length check uses the cleaned name before ".url" is appended.
				if (fullPath.Length > 255)
				{
					errorList.Add(row.FavName);
					Logger.Log.Error("Path too long for fav name: " + row.FavName);
					Logger.Log.Error("  Full path: " + fullPath);
					continue;
				}

				FileInfo info = new FileInfo(fullPath);
				if (info.Extension.ToLower() != ".url")
				{
					fullPath += ".url";
				}

				if (row.Status == (int)ChangeStatus.ToDelete)
				{
					if (File.Exists(fullPath))
					{
						File.Delete(fullPath);
						if (!changedDirs.Contains(rootPath + row.Directory))
						{
							changedDirs.Add(rootPath + row.Directory);
						}
					}
				}

				if (row.Status == (int)ChangeStatus.ToAdd)
				{
					// Missing parent folders are created before the file is written.
					if (!Directory.Exists(rootPath + row.Directory))
					{
						Directory.CreateDirectory(rootPath + row.Directory);
					}
					try
					{
						CreateFav(fullPath, row);
					}
					catch (Exception e)
					{
						Logger.Log.ErrorFormat("Unable to create [root][dir][fav] : [{0}][{1}][{2}]",
							rootPath, row.Directory, cleanName);
						// The error is logged and rethrown, which stops the whole method; the
						// remaining rows and the directory pass are not processed.
						throw e;
					}
				}
			}

			// priority 1 : create new directories
			foreach(FavData.DirectoryRow row in localChangeSet.Directory)
			{
				string fullPath = rootPath + row.Directory;
				
				// check for long names
				if (fullPath.Length > 255)
				{
					errorList.Add(row.DirName);
					Logger.Log.Error("Path too long for fav name: " + row.DirName);
					Logger.Log.Error("  Full path: " + fullPath);
					continue;
				}

				
				DirectoryInfo info = new DirectoryInfo(fullPath);

				bool modified = false;
				if (row.Status == (int)ChangeStatus.ToDelete)
				{
					if (Directory.Exists(fullPath))
					{
						// The deletion is recursive, so everything inside the folder goes too.
						Directory.Delete(fullPath, true);
						modified = true;
					}
				}
				if (row.Status == (int)ChangeStatus.ToAdd)
				{
					if (!Directory.Exists(fullPath))
					{
						Directory.CreateDirectory(fullPath);
						modified = true;
					}
				}

				// touch the parent if it has been modified
				if (modified)
				{
					// partialPath is rootPath plus the third '\'-separated segment of
					// row.Directory, e.g. "B" for "\A\B\"; a Directory value with fewer than two
					// '\' characters makes split[2] throw.
					string[] split = row.Directory.Split('\\');
					string partialPath = rootPath + "\\" + split[2];
					DirectoryInfo parent = new DirectoryInfo(partialPath);
					if (Directory.Exists(partialPath))
					{
						parent.LastWriteTime = DateTime.Now;
					}
				}
			}

			// return the error list
			return errorList;
		}

		/// <summary>
		/// Counts every file of any extension under directory and all its subdirectories.
		/// </summary>
		private static int FileCount(string directory)
		{
			int count = 0;
			DirectoryInfo dirInfo = new DirectoryInfo(directory);
			System.IO.FileSystemInfo[] items = dirInfo.GetFileSystemInfos("*.*");
			foreach (System.IO.FileSystemInfo item in items)
			{
				if (item is DirectoryInfo)
				{
					count += FileCount(item.FullName);
				}
				else if (item is FileInfo)
				{
					count++;
				}
			}
			return count;
		}

		// Clean the directory of everything, including hidden and read only files
		public static void CleanFavsDir()
		{
			// Subdirectories are deleted with all their contents, but among top-level files only
			// .url ones are removed; other files stay.
			DirectoryInfo dirInfo = new DirectoryInfo(RegistrySettings.GetFavsFolder());
			System.IO.FileSystemInfo[] items = dirInfo.GetFileSystemInfos("*.*");
			foreach (System.IO.FileSystemInfo item in items)
			{
				if (item is DirectoryInfo)
				{
					((DirectoryInfo)item).Delete(true);
				}
				else if (item is FileInfo)
				{
					if (item.Extension.ToLower() == ".url")
					{
						item.Delete();
					}
				}
			}
		}

		/// <summary>
		/// Writes one favorite row to disk as a .url file.
		/// </summary>
		private static void CreateFav(string filePath, FavData.FavoriteRow row)
		{
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
				// NOTE: if file is a fold, this operation will throw
			}
			FileInfo fileInfo = new FileInfo(filePath);
			if (fileInfo.Extension.ToLower() != ".url")
			{
				filePath += ".url";
			}

			string urlData = row.UrlData is System.DBNull ? String.Empty : row.UrlData;
			
			// be consistant :(
			if (row.UrlData is System.DBNull || urlData.IndexOf("[InternetShortcut]") < 0)
			{
				urlData += "\r\n[InternetShortcut]\r\n";
				urlData += "URL=" + row.Url;
			}
			
			// create new file contents
			using (StreamWriter writer = new StreamWriter(filePath, false))
			{
				writer.Write(urlData);
			}
			
			// The write time is set to the row's SaveDate, so a later scan reads back the date
			// held in the set.
			File.SetLastWriteTime(filePath, row.SaveDate);
		}

		/// <summary>
		/// Scans the favorites folder and replaces the set file at setPath with the result.
		/// </summary>
		public static FavSet CreateLocalSet(string setPath)
		{
			FavSet set = new FavSet();
			set.Create(RegistrySettings.GetFavsFolder());
			if (File.Exists(setPath)) // remove file first :(
			{
				File.Delete(setPath);
			}
			set.Save(setPath);
			return set;
		}

		/// <summary>
		/// Deletes each working set file that exists, then resets the stored revision number to 0
		/// and saves that setting.
		/// </summary>
		public static void ResetLocal()
		{
			if (File.Exists(Paths.LocalMaster)) {File.Delete(Paths.LocalMaster);}
			if (File.Exists(Paths.LocalSet)) {File.Delete(Paths.LocalSet);}
			if (File.Exists(Paths.ApplySet)) {File.Delete(Paths.ApplySet);}
			if (File.Exists(Paths.LocalChangeSet)) {File.Delete(Paths.LocalChangeSet);}
			if (File.Exists(Paths.MergeSet)) {File.Delete(Paths.MergeSet);}
			if (File.Exists(Paths.RemoteChangeSet)) {File.Delete(Paths.RemoteChangeSet);}
			if (File.Exists(Paths.SubmitChangeSet)) {File.Delete(Paths.SubmitChangeSet);}
			Ixnelix.Properties.Default.RevisionNumber = 0;
			Ixnelix.Properties.Save();		
		}

		/// <summary>
		/// Does nothing without a backup file; otherwise it empties the favorites folder and writes
		/// the backup rows back, and only rows marked ToAdd are recreated.
		/// </summary>
		public static void RestoreBackup()
		{
			if (!File.Exists(Paths.BackupSet))
			{
				return;
			}
			CleanFavsDir();
			FavSet backup = new FavSet();
			backup.Load(Paths.BackupSet);
			ApplyChanges(backup.FavData, RegistrySettings.GetFavsFolder());
		}

		public Ixnelix.Remote.FavData FavData {get {return _favData;}}
		public FavData.FavoriteDataTable Favorites {get {return _favData.Favorite;}}
		public FavData.DirectoryDataTable Directories {get {return _favData.Directory;}}

		/// <summary>
		/// The dataset starts empty, so the parameterless constructor gives an empty set ready for
		/// Create or Load.
		/// </summary>
		private Ixnelix.Remote.FavData _favData = new Ixnelix.Remote.FavData();
		private ProgressStepDelegate _step = null;
		
		/// <summary>
		/// Returns the same XML text that Save writes to a file.
		/// </summary>
		public override string ToString()
		{
			StringWriter sw = new StringWriter();
			this.FavData.WriteXml(sw);
			return sw.ToString();
		}
	}
}
