/*
 * Reads the private favorites list from Paths.NoSyncList into this ArrayList, prefixing each line
 * with a backslash and decoding %uXXXX escapes. Lines ending in a backslash are folders and the
 * rest are files; each Load method picks one kind or both.
 */
using System;
using System.Collections;
using System.Web;
using System.IO;

namespace Ixnelix
{
	public class Privates : ArrayList
	{
		public Privates()
		{
		}

		/// <summary>
		/// Also true when dir lies under a listed folder: with \News\ listed, \News\Sports\ matches
		/// by prefix.
		/// </summary>
		public bool ContainsDirectory(string dir)
		{
			if (Contains(dir))
			{
				return true;
			}

			foreach (string s in this)
			{
				if (s.EndsWith(@"\"))
				{
					if (dir.Length > s.Length)
					{
						if (dir.Substring(0, s.Length) == s)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private string ConvertToString(string str)
		{
			int idx = -1;
			ushort code;
			// a %u not followed by four hex digits is part of the name
			while ((idx = str.IndexOf("%u", idx + 1)) >= 0)
			{
				// Escapes with fewer than four characters left, or with non-hex digits, are
				// skipped; %u0041 becomes A, and Replace swaps every copy of that escape.
				if (idx + 6 > str.Length || !UInt16.TryParse(str.Substring(idx + 2, 4), System.Globalization.NumberStyles.AllowHexSpecifier, null, out code))
				{
					continue;
				}
				char character = Convert.ToChar(code);
				str = str.Replace(str.Substring(idx, 6), Convert.ToString(character));
			}
			return str;
		}		

		public void LoadFilesAndDirs()
		{
			LoadPrivates(false);
			LoadPrivates(true);
		}

		public void LoadFiles()
		{
			LoadPrivates(false);
		}

		public void LoadDirs()
		{
			LoadPrivates(true);
		}

		private void LoadPrivates(bool dirs)
		{
			if (!File.Exists(Paths.NoSyncList))
			{
				return;
			}

			using (StreamReader sr = new StreamReader(Paths.NoSyncList))
			{
				string line = string.Empty;
				while ((line = sr.ReadLine()) != null)
				{
					line = @"\" + ConvertToString(line);

					if (line.EndsWith(@"\") && dirs != false)
					{
						Add(line);
					}
					else if (!line.EndsWith(@"\") && dirs == false)
					{
						Add(line);
					}
				}
			}
		}
	}
}
