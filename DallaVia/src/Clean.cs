using System;

namespace Ixnelix
{
	/// <summary>
	/// Summary description for Clean.
	/// </summary>
	class Clean
	{
		/// <summary>
		/// Clean the string.
		/// </summary>
		///
		/// <param name="s">Includes Null characters.</param>
		///
		/// <returns>
		/// Returns cleaned string.
		/// </returns>
		public static string String(string s)
		{
			// Removes every NUL character; a null s throws rather than returning null.
			return s.Replace("\0", "");
		}
	}
}
