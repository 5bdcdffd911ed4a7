/*
 * Status dialog with stop, configure and sync buttons, plus static helpers that launch the client
 * executable and track whether its run has finished. KickApp starts the client only when no
 * earlier run is alive, and sets Syncing. UpdateSyncStatus, polled by the monitor's timer, clears
 * Syncing once the process is gone, writes Complete into the open form and raises SyncComplete.
 * The client path comes from a per-user registry extension key, and the favorites folder from the
 * shell folders key. SetStatus keeps a rolling list of recent lines in the label and also logs
 * each line.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Permissions;
using CommandLine.Utility;
using System.Resources;

namespace Ixnelix
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// SetStatus drops the oldest piece once the label text splits into more than this many
		/// carriage-return pieces.
		/// </summary>
		private const int MAX_LINES = 18;
		/// <summary>
		/// These fields are static, so every form instance and the monitor share one client process
		/// and one sync flag.
		/// </summary>
		private static Process ixnelixProcess = null;
		private static bool Syncing = false;
		private System.Windows.Forms.Button stopButton;
		private System.Windows.Forms.Button configureButton;
		private System.Windows.Forms.Button continueButton;
		private System.Windows.Forms.Button syncButton;
		private System.Windows.Forms.Label statusLabel;
		public delegate void OnSyncComplete();
		/// <summary>
		/// Raised by UpdateSyncStatus when a run ends; the monitor subscribes to it to resume
		/// watching.
		/// </summary>
		public static event OnSyncComplete SyncComplete;

		/// <summary>
		/// Constructor
		/// </summary>
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Enable visual styles for this application that look native.
			Application.EnableVisualStyles();
		}

		/// <summary>
		/// Cleanup any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm)); 
			this.stopButton = new System.Windows.Forms.Button(); 
			this.configureButton = new System.Windows.Forms.Button(); 
			this.continueButton = new System.Windows.Forms.Button(); 
			this.syncButton = new System.Windows.Forms.Button(); 
			this.statusLabel = new System.Windows.Forms.Label(); 
			this.SuspendLayout(); 
			// 
			// stopButton 
			// 
			this.stopButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup; 
			this.stopButton.Location = new System.Drawing.Point(296, 16); 
			this.stopButton.Name = "stopButton"; 
			this.stopButton.Size = new System.Drawing.Size(96, 32); 
			this.stopButton.TabIndex = 1; 
			this.stopButton.Text = "Stop"; 
			this.stopButton.Click += new System.EventHandler(this.stopButton_Click); 
			// 
			// configureButton 
			// 
			this.configureButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup; 
			this.configureButton.Location = new System.Drawing.Point(296, 56); 
			this.configureButton.Name = "configureButton"; 
			this.configureButton.Size = new System.Drawing.Size(96, 32); 
			this.configureButton.TabIndex = 2; 
			this.configureButton.Text = "Configure"; 
			this.configureButton.Click += new System.EventHandler(this.configureButton_Click); 
			// 
			// continueButton 
			// 
			this.continueButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup; 
			this.continueButton.Location = new System.Drawing.Point(296, 136); 
			this.continueButton.Name = "continueButton"; 
			this.continueButton.Size = new System.Drawing.Size(96, 32); 
			this.continueButton.TabIndex = 2; 
			this.continueButton.Text = "OK"; 
			this.continueButton.Click += new System.EventHandler(this.continueButton_Click); 
			// 
			// syncButton 
			// 
			this.syncButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup; 
			this.syncButton.Location = new System.Drawing.Point(296, 96); 
			this.syncButton.Name = "syncButton"; 
			this.syncButton.Size = new System.Drawing.Size(96, 32); 
			this.syncButton.TabIndex = 2; 
			this.syncButton.Text = "Sync"; 
			this.syncButton.Click += new System.EventHandler(this.syncButton_Click); 
			// 
			// statusLabel 
			// 
			this.statusLabel.Location = new System.Drawing.Point(16, 16); 
			this.statusLabel.Name = "statusLabel"; 
			this.statusLabel.Size = new System.Drawing.Size(264, 296); 
			this.statusLabel.TabIndex = 3; 
			// 
			// MainForm 
			// 
			this.AcceptButton = this.continueButton; 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15); 
			this.ClientSize = new System.Drawing.Size(408, 325); 
			this.ControlBox = false; 
			this.Controls.Add(this.statusLabel); 
			this.Controls.Add(this.configureButton); 
			this.Controls.Add(this.stopButton); 
			this.Controls.Add(this.continueButton); 
			this.Controls.Add(this.syncButton); 
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog; 
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon"))); 
			this.MaximizeBox = false; 
			this.MinimizeBox = false; 
			this.Name = "MainForm"; 
			this.Text = "Ixnelix Service"; 
			this.Load += new System.EventHandler(this.MainForm_Load); 
			this.DoubleClick += new System.EventHandler(this.MainForm_DoubleClick); 
			this.ResumeLayout(false); 

		}
		#endregion

		private void timerMain_Tick(object sender, System.EventArgs e)
		{
			MessageBox.Show("test");
		}

		private void stopButton_Click(object sender, System.EventArgs e)
		{
			Program.Stop();
		}

		private void configureButton_Click(object sender, System.EventArgs e)
		{
			KickApp(" /options");
		}

		private void continueButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		public static void UpdateSyncStatus()
		{
			if(Syncing)
			{
				// A run counts as finished when no process was started, for example when no client
				// is registered, or when the started process has exited.
				if(ixnelixProcess == null || (ixnelixProcess != null && ixnelixProcess.HasExited))
				{
					Syncing = false;
					// Program.App stays null until the form has been opened from the tray icon.
					if(Program.App != null)
					{
						Program.App.SetStatus("Complete");
					}
					SyncComplete();
				}
			}
		}

		public static void KickApp(string args)
		{
			// Only one client run can happen at a time; a call made while the previous process is
			// alive does nothing.
			if(ixnelixProcess == null || ixnelixProcess.HasExited)
			{
				Syncing = true;
				ProcessStartInfo psiClient = new ProcessStartInfo();
				psiClient.FileName = GetClientPath();
				// no client registered: nothing to start, and the next tick sees this sync complete
				if(psiClient.FileName == String.Empty)
					return;
				psiClient.UseShellExecute = false;
				psiClient.WorkingDirectory = Application.StartupPath;
				psiClient.Arguments = args;
				// The old Process object is kept so it is disposed only after the replacement has
				// started.
				Process previous = ixnelixProcess;
				ixnelixProcess = Process.Start(psiClient);
				if(previous != null)
					previous.Dispose();
			}
		}
		
		public static string GetClientPath()
		{
			// The Exec value of this key gives the client executable path; when the key is
			// missing, the path is empty.
			RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Internet Explorer\Extensions\{313878ba-de21-4809-b84a-98bda902cda2}");

			if(k == null)
				return String.Empty;

			string exec = k.GetValue("Exec").ToString();
			k.Close();
			return exec;
		}

		public static string GetFavsFolder() 
		{
			RegistryKey k = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders");
			string favs = k.GetValue("Favorites").ToString();
			k.Close();
			return favs;
		}
	
		private void syncButton_Click(object sender, System.EventArgs e)
		{
			SetStatus("Syncing");
			KickApp(" /silent");
		}

		public void SetStatus(string status)
		{
			if(statusLabel == null)
				return;

			string text = statusLabel.Text;
			// Lines end in \r\n, so splitting on \r leaves pieces that start with \n plus one
			// trailing piece. With more than 18 pieces, piece 0 is dropped, the rest are trimmed
			// of \n and rejoined, and then the new status is appended.
			string[] lines = text.Split('\r');
			if(lines.Length > MAX_LINES)
			{
				string newText = "";
				for(int i = 1; i < lines.Length; i++)
				{
					newText += lines[i].Trim('\n') + "\r\n";
				}
				newText = newText + status + "\r\n";
				statusLabel.Text = newText;
			}
			else
			{
				statusLabel.Text = statusLabel.Text + status + "\r\n";
			}
			// When the trailing piece of the split is rebuilt, it adds an extra \r\n; this
			// collapses the resulting blank lines.
			statusLabel.Text = statusLabel.Text.Replace("\r\n\r\n", "\r\n");
			Logger.Log.Info(status);
		}

		private void MainForm_DoubleClick(object sender, System.EventArgs e)
		{
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			Visible = false;
		}
	}
}
