/*
 * Shows a fixed-size About dialog. The designer code builds the labels, logo, link and OK button.
 * The constructor then appends the running assembly's version numbers to the label text and
 * attaches the link target that the click handler opens.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;

namespace Ixnelix
{
	public class AboutForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.LinkLabel ixnelixLinkLabel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label versionLabel;
		private System.Windows.Forms.Label buildLabel;
		private System.Windows.Forms.Button button1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

        public AboutForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// This must run after InitializeComponent, because the labels are created there. Major
			// 2 and Minor 1 turn "Ixnelix Version " into "Ixnelix Version 2.1".
			Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            versionLabel.Text += ver.Major.ToString()+"."+ver.Minor.ToString();
            buildLabel.Text += ver.Build.ToString();
			// Makes characters 0 through 20 of the label text the clickable region and stores the
			// target string as LinkData, which the click handler reads back.
			ixnelixLinkLabel.Links.Add(0,21,"http://www.ixnelix.example");
		}


		/// <summary>
		/// Clean up any resources being used.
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AboutForm));
			this.ixnelixLinkLabel = new System.Windows.Forms.LinkLabel();
			this.label1 = new System.Windows.Forms.Label();
			this.versionLabel = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.buildLabel = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// ixnelixLinkLabel
			// 
			this.ixnelixLinkLabel.Location = new System.Drawing.Point(96, 80);
			this.ixnelixLinkLabel.Name = "ixnelixLinkLabel";
			this.ixnelixLinkLabel.Size = new System.Drawing.Size(128, 16);
			this.ixnelixLinkLabel.TabIndex = 0;
			this.ixnelixLinkLabel.TabStop = true;
			this.ixnelixLinkLabel.Text = "http://www.ixnelix.example";
			this.ixnelixLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ixnelixLinkLabel_LinkClicked);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(96, 64);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(160, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Copyright © 2006 Ixnelix.com";
			// 
			// versionLabel
			// 
			this.versionLabel.Location = new System.Drawing.Point(96, 24);
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.Size = new System.Drawing.Size(168, 16);
			this.versionLabel.TabIndex = 2;
			this.versionLabel.Text = "Ixnelix Version ";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(32, 40);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 50);
			this.pictureBox1.TabIndex = 3;
			this.pictureBox1.TabStop = false;
			// 
			// buildLabel
			// 
			this.buildLabel.Location = new System.Drawing.Point(96, 40);
			this.buildLabel.Name = "buildLabel";
			this.buildLabel.Size = new System.Drawing.Size(168, 16);
			this.buildLabel.TabIndex = 4;
			this.buildLabel.Text = "Build: ";
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(111, 112);
			this.button1.Name = "button1";
			this.button1.TabIndex = 5;
			this.button1.Text = "OK";
			this.button1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			// 
			// AboutForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 147);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.button1,
																		  this.buildLabel,
																		  this.pictureBox1,
																		  this.versionLabel,
																		  this.label1,
																		  this.ixnelixLinkLabel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.Text = "About";
			this.ResumeLayout(false);

		}
		#endregion

		private void ixnelixLinkLabel_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// The LinkData stored in the constructor is passed to the shell, which opens it with
			// the default handler.
			string url = e.Link.LinkData as string;
			System.Diagnostics.Process.Start(url);
		}
	}
}
