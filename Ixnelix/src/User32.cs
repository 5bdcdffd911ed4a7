/*
 * Declares the Win32 SendMessage import from user32.dll, marshalling lParam as any object.
 */
using System;
using System.Runtime.InteropServices;

namespace Ixnelix
{
	public class User32
	{
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		internal static extern IntPtr SendMessage(
			IntPtr hWnd,
			int msg,
			IntPtr wParam,
			[In, Out, MarshalAs(UnmanagedType.AsAny)] object lParam);
	}
}
