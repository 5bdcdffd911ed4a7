/*
 * Entry point builds the tray program, runs a message loop with no main form, and removes the tray
 * icon when the application exits.
 */
using System;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.Permissions;
using CommandLine.Utility;

namespace Ixnelix
{
	public class MainEntry
	{
		public static Program _prog;
		[STAThread]
		static void Main(string[] args)
		{
			_prog = new Program();
			Application.ApplicationExit += new EventHandler(Application_ApplicationExit);
			Application.Run();
		}

		private static void Application_ApplicationExit(object sender, System.EventArgs e)
		{
			_prog.End();
		}
	}
}
