/*
 * Strips every NUL character from a string, leaving all other characters unchanged.
 */
using System;

namespace Ixnelix
{
	class Clean
	{
        public static String String(String s) {
            return s.Replace("\0", "");
        }
	}
}
