/*
 * Reads single values from INI-format files, such as the URL entry of a .url file, through the
 * Win32 GetPrivateProfileString call.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Ixnelix
{
	/// <summary>
	/// Helper class for dealing with IniFiles.
	/// </summary>
	public class IniFile
	{
		public IniFile() {}

		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(
			string section, 
			string key, 
			string def, 
			StringBuilder retVal,
			int size,
			string filePath);

		public static string ReadValue(string Section, string Key, string path)
		{
			StringBuilder strBuilder = new StringBuilder(255);
			// A missing key yields the empty default, and values longer than the 255-character
			// buffer come back cut short.
			GetPrivateProfileString(Section, Key, "", strBuilder, 255, path);
			return Clean.String(strBuilder.ToString());
		}
	}
}
