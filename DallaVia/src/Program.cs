/*
 * Builds the tray icon with an Exit menu and starts the favorites monitor with a 10-second change
 * delay. Its forced-run interval comes from settings, or is 600 seconds when unset.
 * Double-clicking the icon opens a modal status form. Stop asks for confirmation before exiting,
 * and End hides and disposes the tray icon.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Principal;
using System.Security.Permissions;
using CommandLine.Utility;
using System.Resources;

namespace Ixnelix
{
	public class Program
	{
		public static MainForm App = null;
		private static bool stopped = false;
		public NotifyIcon sysTrayIcon;

		private Monitor _monitor;
		private ContextMenu contextMenuTray;
		/// <summary>
		/// Contains the menu item for the context menu
		/// </summary>
		private MenuItem menuItemContext;

		public Program()
		{
			this.contextMenuTray = new ContextMenu();
			this.menuItemContext = new MenuItem();

			// Initialize contextMenuTray
			this.contextMenuTray.MenuItems.AddRange(new MenuItem[] {
																	   this.menuItemContext});

			// Initialize menuItemContext
			this.menuItemContext.Index = 0;
			this.menuItemContext.Text = "E&xit";
			this.menuItemContext.Click += new System.EventHandler(this.menuItemContext_Click);
			int delaySeconds = 600;
			// Reading Properties.Default here triggers its static setup, which loads the config
			// file or fills in defaults.
			if(!Properties.Default.IsAutoSyncDelaySecondsNull())
				delaySeconds = Properties.Default.AutoSyncDelaySeconds;
			_monitor = new Monitor(10, delaySeconds);

			this.sysTrayIcon = new System.Windows.Forms.NotifyIcon();
			ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.sysTrayIcon.Icon = ((Icon)(resources.GetObject("sysTrayIcon.Icon"))); 
			this.sysTrayIcon.Text = "Ixnelix AutoSync Service";
			this.sysTrayIcon.Visible = true; 
			this.sysTrayIcon.DoubleClick +=new EventHandler(sysTrayIcon_DoubleClick); 
		    this.sysTrayIcon.ContextMenu = contextMenuTray;
		}

		public void End() 
		{ 
			this.sysTrayIcon.Visible = false; 
			this.sysTrayIcon.Dispose(); 
		}

		private void menuItemContext_Click(Object Sender, EventArgs e)
		{
			Stop();
		}

		public static void Stop()
		{
			DialogResult result = MessageBox.Show("Are you sure you want to shutdown the Ixnelix AutoSync Service?\r\n" + "If yes, your favorites will no longer synchronize automatically.", "Ixnelix Service", MessageBoxButtons.YesNo);
			if (result != DialogResult.Yes)
				return;
			// stopped lets the double-click handler end the application after its modal form
			// closes.
			stopped = true;
			Application.Exit();
		}

		private void sysTrayIcon_DoubleClick(object sender, EventArgs e) 
		{ 
			using(MainForm form = new MainForm())
			{
				// App points at the open form, so the monitor and UpdateSyncStatus can write
				// status lines into it.
				App = form;
				form.ShowDialog();
			}
			// Stop in the status window: under Mono its Application.Exit() ends only the modal loop
			if(stopped)
				Application.Exit();
		}

	}
}
