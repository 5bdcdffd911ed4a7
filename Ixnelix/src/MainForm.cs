/*
 * Main application window. The Synchronize button runs Program.Sync, and the progress bar and
 * status label report progress through the public Step delegate. EnableControls toggles the
 * button, the menus and the wait cursor around long operations. The Settings menu opens
 * SettingsForm pages. The Privates item lets the user edit the private list in PrivatesForm, then
 * removes privates from the server and takes entries that are no longer private out of the master
 * set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using log4net;

namespace Ixnelix
{
	public class MainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Bound to StepProgress in the constructor and public so other code can report progress
		/// through this form; call ResetProgress and set ProgressBar.Maximum before the first Step.
		/// </summary>
		public ProgressStepDelegate Step;

		private System.Windows.Forms.Button syncButton;
		public System.Windows.Forms.ProgressBar ProgressBar;
		public System.Windows.Forms.Label StatusLabel;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemFile;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemSettings;
		private System.Windows.Forms.MenuItem menuItemGeneral;
		private System.Windows.Forms.MenuItem menuItemInfo;
		private System.Windows.Forms.MenuItem menuItemManager;
		private System.Windows.Forms.MenuItem menuItemHelp;
		private System.Windows.Forms.MenuItem menuItemCheckForUpdates;
		private System.Windows.Forms.MenuItem menuItemAbout;
		private System.Windows.Forms.StatusBarPanel statusBarPanelLocalSet;
		private System.Windows.Forms.StatusBarPanel statusBarPanelMaster;
		private System.Windows.Forms.StatusBarPanel statusBarPanelRemoteChangeSet;
		private System.Windows.Forms.StatusBarPanel statusBarPanelMerged;
		private System.Windows.Forms.StatusBarPanel statusBarPanelLocalChangeSet;
		private System.Windows.Forms.StatusBarPanel statusBarPanelSubmitSet;
		private System.Windows.Forms.Button buttonTest;
		private System.Windows.Forms.MenuItem menuItemAdmin;
		public System.Windows.Forms.StatusBar mainStatusBar;



		public MainForm()
		{
			InitializeComponent();
			Step = new ProgressStepDelegate(StepProgress);
		}
		
		/// <summary>
		/// Shows and logs the status text, advances the bar by ProgressBar.Step, then calls Refresh
		/// so the label and bar repaint at once, before the caller goes on to its next long call on
		/// the same thread.
		/// </summary>
		public void StepProgress(string status)
		{
			this.StatusLabel.Text = status;
			Logger.Status.Info(status);

			// Step the progress bar
			this.ProgressBar.PerformStep();

			this.Refresh();
		}

		/// <summary>
		/// Leaves Maximum to the caller. With Maximum 2, as in menuItemManager_Click, the first
		/// Step moves Value from 1 to 2 and fills the bar; the second stays at 2 because
		/// PerformStep stops at Maximum.
		/// </summary>
		public void ResetProgress()
		{
			// Reset progress
			this.ProgressBar.Minimum = 1;
			this.ProgressBar.Value = 1;
			this.ProgressBar.Step  = 1;
		}
		
		private void syncButton_Click(object sender, System.EventArgs e)
		{
			Program.Sync();
		}

		/// <summary>
		/// Disabling shows the wait cursor and greys the Synchronize button and the three top
		/// menus; the progress bar and label are left as they are.
		/// </summary>
		public void EnableControls(bool enable)
		{
			if (enable)
			{
				this.Cursor               = Cursors.Default;
			}
			else 
			{
				this.Cursor               = Cursors.WaitCursor;
			}
			
			this.syncButton.Enabled   = enable;
			menuItemFile.Enabled      = enable;
			menuItemSettings.Enabled  = enable;
			menuItemHelp.Enabled      = enable;
		}

		private void CheckForUpdates(bool silent)
		{
			WebUpdate.CheckForUpdates(silent);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.ProgressBar = new System.Windows.Forms.ProgressBar();
			this.StatusLabel = new System.Windows.Forms.Label();
			this.syncButton = new System.Windows.Forms.Button();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItemFile = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.menuItemSettings = new System.Windows.Forms.MenuItem();
			this.menuItemGeneral = new System.Windows.Forms.MenuItem();
			this.menuItemInfo = new System.Windows.Forms.MenuItem();
			this.menuItemAdmin = new System.Windows.Forms.MenuItem();
			this.menuItemManager = new System.Windows.Forms.MenuItem();
			this.menuItemHelp = new System.Windows.Forms.MenuItem();
			this.menuItemCheckForUpdates = new System.Windows.Forms.MenuItem();
			this.menuItemAbout = new System.Windows.Forms.MenuItem();
			this.mainStatusBar = new System.Windows.Forms.StatusBar();
			this.statusBarPanelMaster = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelLocalSet = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelRemoteChangeSet = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelLocalChangeSet = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelMerged = new System.Windows.Forms.StatusBarPanel();
			this.statusBarPanelSubmitSet = new System.Windows.Forms.StatusBarPanel();
			this.buttonTest = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMaster)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelLocalSet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelRemoteChangeSet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelLocalChangeSet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMerged)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelSubmitSet)).BeginInit();
			this.SuspendLayout();
			// 
			// ProgressBar
			// 
			this.ProgressBar.Location = new System.Drawing.Point(24, 48);
			this.ProgressBar.Name = "ProgressBar";
			this.ProgressBar.Size = new System.Drawing.Size(344, 16);
			this.ProgressBar.TabIndex = 0;
			// 
			// StatusLabel
			// 
			this.StatusLabel.Location = new System.Drawing.Point(24, 16);
			this.StatusLabel.Name = "StatusLabel";
			this.StatusLabel.Size = new System.Drawing.Size(336, 16);
			this.StatusLabel.TabIndex = 1;
			this.StatusLabel.Text = "Click Synchronize";
			// 
			// syncButton
			// 
			this.syncButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.syncButton.Location = new System.Drawing.Point(150, 80);
			this.syncButton.Name = "syncButton";
			this.syncButton.Size = new System.Drawing.Size(93, 28);
			this.syncButton.TabIndex = 2;
			this.syncButton.Text = "Synchronize";
			this.syncButton.Click += new System.EventHandler(this.syncButton_Click);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItemFile,
																					  this.menuItemSettings,
																					  this.menuItemHelp});
			// 
			// menuItemFile
			// 
			this.menuItemFile.Index = 0;
			this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemExit});
			this.menuItemFile.Text = "&File";
			// 
			// menuItemExit
			// 
			this.menuItemExit.Index = 0;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
			// 
			// menuItemSettings
			// 
			this.menuItemSettings.Index = 1;
			this.menuItemSettings.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																							 this.menuItemGeneral,
																							 this.menuItemInfo,
																							 this.menuItemAdmin,
																							 this.menuItemManager});
			this.menuItemSettings.Text = "&Settings";
			// 
			// menuItemGeneral
			// 
			this.menuItemGeneral.Index = 0;
			this.menuItemGeneral.Text = "&General";
			this.menuItemGeneral.Click += new System.EventHandler(this.menuItemGeneral_Click);
			// 
			// menuItemInfo
			// 
			this.menuItemInfo.Index = 1;
			this.menuItemInfo.Text = "&Info";
			this.menuItemInfo.Click += new System.EventHandler(this.menuItemInfo_Click);
			// 
			// menuItemAdmin
			// 
			this.menuItemAdmin.Index = 2;
			this.menuItemAdmin.Text = "&Admin";
			this.menuItemAdmin.Click += new System.EventHandler(this.menuItemAdmin_Click);
			// 
			// menuItemManager
			// 
			this.menuItemManager.Index = 3;
			this.menuItemManager.Text = "&Privates";
			this.menuItemManager.Click += new System.EventHandler(this.menuItemManager_Click);
			// 
			// menuItemHelp
			// 
			this.menuItemHelp.Index = 2;
			this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItemCheckForUpdates,
																						 this.menuItemAbout});
			this.menuItemHelp.Text = "&Help";
			// 
			// menuItemCheckForUpdates
			// 
			this.menuItemCheckForUpdates.Index = 0;
			this.menuItemCheckForUpdates.Text = "&Check for Updates";
			this.menuItemCheckForUpdates.Click += new System.EventHandler(this.menuItemCheckForUpdates_Click);
			// 
			// menuItemAbout
			// 
			this.menuItemAbout.Index = 1;
			this.menuItemAbout.Text = "&About";
			this.menuItemAbout.Click += new System.EventHandler(this.menuItemAbout_Click);
			// 
			// mainStatusBar
			// 
			this.mainStatusBar.Location = new System.Drawing.Point(0, 127);
			this.mainStatusBar.Name = "mainStatusBar";
			this.mainStatusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																							 this.statusBarPanelMaster,
																							 this.statusBarPanelLocalSet,
																							 this.statusBarPanelRemoteChangeSet,
																							 this.statusBarPanelLocalChangeSet,
																							 this.statusBarPanelMerged,
																							 this.statusBarPanelSubmitSet});
			this.mainStatusBar.ShowPanels = true;
			this.mainStatusBar.Size = new System.Drawing.Size(390, 22);
			this.mainStatusBar.SizingGrip = false;
			this.mainStatusBar.TabIndex = 4;
			//
			// statusBarPanelMaster
			//
			this.statusBarPanelMaster.Width = 65;
			//
			// statusBarPanelLocalSet
			//
			this.statusBarPanelLocalSet.Width = 65;
			//
			// statusBarPanelRemoteChangeSet
			//
			this.statusBarPanelRemoteChangeSet.Width = 70;
			//
			// statusBarPanelLocalChangeSet
			//
			this.statusBarPanelLocalChangeSet.Width = 65;
			//
			// statusBarPanelMerged
			//
			this.statusBarPanelMerged.Width = 65;
			// 
			// buttonTest
			// 
			this.buttonTest.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.buttonTest.Location = new System.Drawing.Point(312, 88);
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.Size = new System.Drawing.Size(56, 23);
			this.buttonTest.TabIndex = 5;
			this.buttonTest.Text = "test";
			this.buttonTest.Visible = false;
			this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
			// 
			// MainForm
			// 
			this.AcceptButton = this.syncButton;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(390, 149);
			this.Controls.Add(this.buttonTest);
			this.Controls.Add(this.mainStatusBar);
			this.Controls.Add(this.syncButton);
			this.Controls.Add(this.StatusLabel);
			this.Controls.Add(this.ProgressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "MainForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Ixnelix.com";
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMaster)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelLocalSet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelRemoteChangeSet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelLocalChangeSet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelMerged)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.statusBarPanelSubmitSet)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

	
		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void menuItemGeneral_Click(object sender, System.EventArgs e)
		{
			SettingsForm.Show();
		}

		private void menuItemInfo_Click(object sender, System.EventArgs e)
		{
			SettingsForm.Show(1);
		}

		private void menuItemAdmin_Click(object sender, System.EventArgs e)
		{
			SettingsForm.Show(2);
		}

		private void menuItemManager_Click(object sender, System.EventArgs e)
		{
			// Nothing is loaded or shown unless RemoteService.VerifyUserMessage returns true.
			if (!RemoteService.VerifyUserMessage())
			{
				return;
			}

			// Private file entries captured before the dialog rewrites the list, so they can be
			// compared with the list read afterwards.
			Privates list = new Privates();
			list.LoadFiles();
			PrivatesForm frm = new PrivatesForm();
			if (frm.ShowDialog() == DialogResult.OK)
			{
				ResetProgress();
				ProgressBar.Maximum = 2;
				this.Step("Removing private favorites from server...");
				RemoteService.RemovePrivates();
				this.Step("Private favorites removed from server.");

				Privates newList = new Privates();
				newList.LoadFiles();

				ArrayList unPrivateList = new ArrayList();
				// Keeps entries that were private before but not after; for old {\a, \b} and new
				// {\b} this yields {\a}.
				foreach (string s in list)
				{
					if (!newList.Contains(s))
					{
						unPrivateList.Add(s);
					}
				}

				if (unPrivateList.Count > 0)
				{
					// These entries leave the master set before the user is told they will be
					// included at the next synchronization.
					FavSet.RemoveFromMaster(unPrivateList);


					string message = "One favorite is no longer private.  This favorite will be included\r\nafter your next synchronization.";
					if (unPrivateList.Count > 1)
					{
						message = unPrivateList.Count + " favorites are no longer private.  These favorites will be included\r\nafter your next synchronization.";
					}
					MessageBox.Show(message);
				}
			}
			frm.Dispose();
		}

		private void menuItemCheckForUpdates_Click(object sender, System.EventArgs e)
		{
			CheckForUpdates(false);
		}

		private void menuItemAbout_Click(object sender, System.EventArgs e)
		{
			AboutForm form = new AboutForm();
			form.ShowDialog();
			form.Dispose();
		}

		private void buttonTest_Click(object sender, System.EventArgs e)
		{
		}

		private void MainForm_Load(object sender, System.EventArgs e)
		{
		}
	}
}
