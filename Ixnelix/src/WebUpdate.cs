/*
 * Starts IxnelixUpdater.exe from the application folder without waiting for it to finish. The
 * parameterless overload passes /silent, while false passes /checknow.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace Ixnelix
{
	public class WebUpdate
	{
		public WebUpdate()
		{
		}

		public static void CheckForUpdates()
		{
			CheckForUpdates(true);
		}

		public static void CheckForUpdates(bool silent)
		{
            ProcessStartInfo processStartInfo = new ProcessStartInfo();
            
            processStartInfo.FileName = Application.StartupPath + "\\IxnelixUpdater.exe";
            processStartInfo.UseShellExecute = false;
            processStartInfo.WorkingDirectory = Application.StartupPath;

            if(silent)
            {
                processStartInfo.Arguments = " /silent";    
            }
            else
            {
                processStartInfo.Arguments = " /checknow"; 
            }

            // Dispose releases only this Process object; the updater keeps running.
            Process.Start(processStartInfo).Dispose();
		}
	}
}
