/*
 * Builds the profile's file paths from one base folder: the parent of the application's user data
 * path, with the static ProfileDir appended. Each property recomputes on every read, so setting
 * ProfileDir or ConfigFileName changes all paths read afterwards. Two helpers turn a file into a
 * name or relative path without its extension.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Ixnelix {
	public class Paths {
        /// <summary>
        /// This is appended straight after UserDataPath with no separator, so a non-empty value
        /// needs its own leading backslash.
        /// </summary>
        public static string ProfileDir = "";
        public static string ConfigFileName = "Ixnelix.config";
        public static string UserDataPath {

            get {
                // Drops the final segment of Application.UserAppDataPath, so X\Y\Z gives X\Y; a
                // path with no backslash is returned whole.
                int lastIndex = Application.UserAppDataPath.LastIndexOf('\\');
                if (lastIndex < 0) {
                    return Application.UserAppDataPath;
                }
                else {
                    return Application.UserAppDataPath.Substring(0, lastIndex);
                }
            }
        }
        public static string Directory {
            get {
                return UserDataPath + Paths.ProfileDir;
            }
        }
        public static string Settings {
            get {
				return UserDataPath + Paths.ProfileDir + @"\" + Paths.ConfigFileName;
            }
        }
        public static string NoSyncList {
            get {
                return UserDataPath + Paths.ProfileDir + @"\NoSyncList.txt";
            }
        }
        public static string LocalSet {
            get {
                return UserDataPath + Paths.ProfileDir + @"\LocalSet.xml";
            }
        }
        public static string BackupSet {
            get {
                return UserDataPath + Paths.ProfileDir + @"\BackupSet.xml";
            }
        }
        public static string LocalMaster {
            get {
                return UserDataPath + Paths.ProfileDir + @"\LocalMaster.xml";
            }
        }
        public static string ApplySet {
            get {
                return UserDataPath + Paths.ProfileDir + @"\ApplySet.xml";
            }
        }
        public static string LocalChangeSet {
            get {
                return UserDataPath + Paths.ProfileDir + @"\LocalChangeSet.xml";
            }
        }
        public static string RemoteChangeSet {
            get {
                return UserDataPath + Paths.ProfileDir + @"\RemoteChangeSet.xml";
            }
        }
        public static string SubmitChangeSet {
            get {
                return UserDataPath + Paths.ProfileDir + @"\SubmitChangeSet.xml";
            }
        }
        public static string MergeSet {
            get {
                return UserDataPath + Paths.ProfileDir + @"\MergeSet.xml";
            }
        }

        public static string RelativePathNoExt(string root, FileInfo file) {
            // Removes every occurrence of root, not only a leading one, and turns separators into
            // backslashes. Root D:\Fav and file D:\Fav\News\Site.url give \News\Site once the
            // extension length is cut off.
            string relPath = file.FullName.Replace(root, "").Replace(Path.DirectorySeparatorChar, '\\');
            return relPath.Substring(0, relPath.Length - file.Extension.Length);
        }

        public static string FileNameNoExt(FileInfo file) {
            // Site.url gives Site; a name whose Extension is empty comes back unchanged.
            return file.Name.Substring(0, file.Name.Length - file.Extension.Length);
        }
	}
}
