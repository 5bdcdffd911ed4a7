using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Windows.Forms;
using CommandLine.Utility;

namespace Ixnelix
{
	public enum UserStatus
	{
		InvalidUser = 0,
		MasterExists = 1,
		NoMaster = 2,

	}
	public enum SystemMode 
	{
		IE = 0, 
		Firefox = 1,
		Options = 2
	}
	/// <summary>
	/// GUIMode: a person is at the client's windows; SimpleMode: no window (/silent, /firefox).
	/// </summary>
	public enum ProgramMode
	{
		GUIMode = 0,
		SimpleMode = 1
	}

	public class Program
	{
		/// <summary>
		/// /firefox keeps Firefox mode even when /options is also given.
		/// </summary>
		public static SystemMode Mode = SystemMode.IE;
		public static ProgramMode RunMode = ProgramMode.GUIMode;
		public static int ExitCode = 0;
		private static MainForm _form = null;

		[STAThread]
		public static int Main(string[] args)
		{
			Arguments arguments = new Arguments(args);
			// Any exception is logged, shown in a dialog in GUI mode only, and ends with
			// ExitCodes.MainTryCatchError.
			try
			{
				if (arguments["firefox"] != null)
				{
					Mode = SystemMode.Firefox;
				}
				if (arguments["options"] != null)
				{
					if (Mode != SystemMode.Firefox)
					{
						Mode = SystemMode.Options;
					}
					SettingsForm.Show();
				}
				else if (arguments["silent"] != null || Mode == SystemMode.Firefox)
				{
					RunMode = ProgramMode.SimpleMode;
					Sync();
				}
				else
				{
					_form = new MainForm();
					Application.Run(_form);
				}
			}
			catch (Exception e)
			{
				Logger.Exception(e);
				ShowErrorDialog(e);
				ExitCode = ExitCodes.MainTryCatchError;
			}
			return ExitCode;
		}

		/// <summary>
		/// Synchronizes the favorites, on the main window when there is one.
		/// </summary>
		public static void Sync()
		{
			// Cleared so that a code from an earlier sync in this process does not carry over.
			ExitCode = 0;
			if (_form != null)
			{
				_form.EnableControls(false);
				_form.ResetProgress();
				_form.ProgressBar.Maximum = 8;
			}
			try
			{
				new Synchronizer(_form).SyncFavs();
			}
			finally
			{
				if (_form != null)
				{
					_form.EnableControls(true);
				}
			}
		}

		public static void ShowErrorDialog(Exception e)
		{
			if (RunMode == ProgramMode.GUIMode)
			{
				MessageBox.Show("An error has occurred:\r\n" + e.Message, "Ixnelix", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Starts the AutoSync service beside the client unless it runs already.
		/// </summary>
		public static void RunService()
		{
			// Does nothing while a service process already runs, so only one is started.
			if (ServiceProcesses().Length > 0)
			{
				return;
			}
			ProcessStartInfo info = new ProcessStartInfo(Path.Combine(Application.StartupPath, "DallaVia.exe"));
			info.UseShellExecute = false;
			info.WorkingDirectory = Application.StartupPath;
			Process.Start(info);
		}

		public static void KillService()
		{
			foreach (Process process in ServiceProcesses())
			{
				process.Kill();
			}
		}

		// The service's process is named DallaVia; under Mono it is a mono process with a module DallaVia.exe.
		private static Process[] ServiceProcesses()
		{
			System.Collections.ArrayList found = new System.Collections.ArrayList();
			foreach (Process process in Process.GetProcesses())
			{
				try
				{
					if (process.ProcessName == "DallaVia")
					{
						found.Add(process);
						continue;
					}
					if (process.ProcessName.StartsWith("mono"))
					{
						foreach (ProcessModule module in process.Modules)
						{
							// The module name match ignores case. The process name match does not.
							if (string.Compare(module.ModuleName, "DallaVia.exe", true) == 0)
							{
								found.Add(process);
								break;
							}
						}
					}
				}
				catch (Exception)
				{
					// a process that ended or that we may not read
				}
			}
			return (Process[])found.ToArray(typeof(Process));
		}
	}
}
