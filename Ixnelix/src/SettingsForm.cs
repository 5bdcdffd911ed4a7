/*
 * A modal settings dialog that loads account, proxy, auto-sync and informational values from
 * Properties.Default into its controls and writes them back only when the user closes it with OK.
 * The static Show builds the form, selects a tab, runs it modally, and then compares the entered
 * account with the stored one, possibly storing new credentials, a new machine GUID and a reset
 * local set. okButton_Click runs before ShowDialog returns and applies favorites-folder and
 * auto-sync changes. It uses the _favsDirChanged and _restoreFavsDir flags set by the Change and
 * Restore buttons. In Firefox mode, controls that would alter IE are hidden or disabled.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Ixnelix.Remote;

namespace Ixnelix {
  /// <summary>
  /// Summary description for SettingsForm.
  /// </summary>
  public class SettingsForm : System.Windows.Forms.Form {
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage generalTabPage;
    private System.Windows.Forms.TabPage infoTabPage;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.TextBox favsDirTextBox;
    private System.Windows.Forms.Label label3;
    public System.Windows.Forms.TextBox PasswordTextBox;
    private System.Windows.Forms.TextBox guidTextBox;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.TextBox userAppDataTextBox;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.TextBox revisionTextBox;
    private System.Windows.Forms.Label revisionLabel;
    private System.Windows.Forms.Button verifyButton;
    private System.Windows.Forms.TextBox countTextBox;
    private System.Windows.Forms.Label countLabel;
    private System.Windows.Forms.TextBox UserNameTextBox;
    private System.Windows.Forms.Button changeFavDirButton;
    private System.Windows.Forms.FolderBrowserDialog favsFolderBrowserDialog;
    private System.Windows.Forms.CheckBox autoUpdatesCheckBox;
    private System.Windows.Forms.Button restoreButton;
    private System.Windows.Forms.TabPage adminTabPage;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.GroupBox optionGroupBox;
    private System.Windows.Forms.RadioButton radioButtonRestoreBackup;
    private System.Windows.Forms.RadioButton radioButtonReplaceRemote;
    private System.Windows.Forms.RadioButton radioButtonReplaceLocal;
    private System.Windows.Forms.Button performAdminActionButton;
    private System.Windows.Forms.RadioButton radioButtonResetSystem;
    private System.Windows.Forms.RadioButton radioButtonRemoveRemote;
    /// <summary>
    /// Set by changeFavDirButton_Click and read by okButton_Click; when true, the folder in
    /// favsDirTextBox is written to the registry and the local set is reset.
    /// </summary>
    private bool _favsDirChanged = false;
    /// <summary>
    /// Set by restoreButton_Click and cleared by a new Change. Restore does not clear
    /// _favsDirChanged, so both can be true; okButton_Click then applies the chosen folder first
    /// and the original folders last.
    /// </summary>
    private bool _restoreFavsDir = false;
    private System.Windows.Forms.CheckBox checkBoxAutoSync;
    private System.Windows.Forms.GroupBox groupBoxProxy;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.TextBox textBoxProxyAddr;
    public System.Windows.Forms.TextBox textBoxProxyPort;
    private System.Windows.Forms.CheckBox checkBoxProxyAuth;
    private System.Windows.Forms.CheckBox checkBoxProxyUse;
    private System.Windows.Forms.TextBox textBoxProxyUsr;
    public System.Windows.Forms.TextBox textBoxProxyPwd;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Constructor
    /// </summary>
    public SettingsForm() {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      UserNameTextBox.Text = Properties.Default.UserName;
      // The password is stored encrypted and shown decrypted, so Show can compare it with the box
      // text as plaintext.
      PasswordTextBox.Text = Security.Decrypt ( Properties.Default.Password );
      autoUpdatesCheckBox.Checked = Properties.Default.AutoUpdates;
      // A missing AutoSync value is defaulted and saved at once, so this write persists even if
      // the dialog is cancelled.
      if ( Properties.Default.IsAutoSyncNull ( ) ) {
        Properties.Default.AutoSync = false;
        Properties.Save ( );
      }
      checkBoxAutoSync.Checked = Properties.Default.AutoSync;

      // The proxy values are initialised together when UserProxy is null. ProxyPwd is not among
      // them, which is why it gets its own null check below.
      if ( Properties.Default.IsUserProxyNull ( ) ) {
        Properties.Default.UserProxy = false;
        Properties.Default.UserProxyAuth = false;
        Properties.Default.ProxyAddr = "";
        Properties.Default.ProxyPort = 0;
        Properties.Default.ProxyUsr = "";
        Properties.Save ( );
      }
      // Setting Checked to true raises CheckedChanged, which enables the proxy fields to match. A
      // false value raises nothing, and the designer already leaves those fields disabled.
      checkBoxProxyUse.Checked = Properties.Default.UserProxy;
      textBoxProxyAddr.Text = Properties.Default.ProxyAddr;
      // An unset port shows as "0" after the default above.
      textBoxProxyPort.Text = Properties.Default.ProxyPort.ToString ( );
      checkBoxProxyAuth.Checked = Properties.Default.UserProxyAuth;
      textBoxProxyUsr.Text = Properties.Default.ProxyUsr;
      if ( ! Properties.Default.IsProxyPwdNull ( ) ) {
        textBoxProxyPwd.Text = Security.Decrypt ( Properties.Default.ProxyPwd );
      }

      // The favorites folder is read from the registry, not from Properties.
      favsDirTextBox.Text = RegistrySettings.GetFavsFolder();
      userAppDataTextBox.Text = Paths.UserDataPath;
      guidTextBox.Text = Properties.Default.MachineGUID;
      revisionTextBox.Text = Properties.Default.RevisionNumber.ToString();
      countTextBox.Text = Properties.Default.LastFavCount.ToString();

      //The Firefox plugin doesn't do external setup of IE, so disable features that would modify IE
      if ( Program.Mode == SystemMode.Firefox ) {
        changeFavDirButton.Visible = false;
        restoreButton.Visible = false;
        // SettingsForm_Load re-enables this option only outside Firefox mode, so it stays disabled
        // here.
        radioButtonRestoreBackup.Enabled = false;
      }

    }

    public static DialogResult Show ( ) {
      // Tab 0 is the General tab.
      return Show ( 0 );
    }
    /// <summary>
    /// Creates a new form, loads its properties, displays it to the user, and saves its properties if 
    /// necessary.
    /// </summary>
    public static DialogResult Show ( int tabIndex ) {
      SettingsForm ui = new SettingsForm();

      DialogResult result = DialogResult.Cancel;
      ui.tabControl1.SelectedIndex = tabIndex;
      // okButton_Click runs during this call, before the result is returned.
      result = ui.ShowDialog();

      // Cancel skips all saving; only the null defaults written by the constructor remain.
      if ( result == DialogResult.OK ) {
        // Three cases replace the credentials, each with a new upper-case GUID and a local reset.
        // The first covers an empty stored name. The second covers the same name with a changed
        // password. The third covers a different name after the user confirms. For example, stored
        // "alice" and entered "alice" with a new password takes the second branch. Entering "bob"
        // asks first; answering No keeps alice and still saves the settings below.
        if ( Properties.Default.UserName == string.Empty ) {
          Properties.Default.UserName = ui.UserNameTextBox.Text;
          Properties.Default.Password = Security.Encrypt ( ui.PasswordTextBox.Text );
          Guid guid = System.Guid.NewGuid ( );
          Properties.Default.MachineGUID = guid.ToString ( ).ToUpper ( );
          FavSet.ResetLocal ( );
        }
        else if ( Security.Decrypt ( Properties.Default.Password ) != ui.PasswordTextBox.Text && Properties.Default.UserName == ui.UserNameTextBox.Text ) {
          Properties.Default.UserName = ui.UserNameTextBox.Text;
          Properties.Default.Password = Security.Encrypt ( ui.PasswordTextBox.Text );
          Guid guid = System.Guid.NewGuid ( );
          Properties.Default.MachineGUID = guid.ToString ( ).ToUpper ( );
          FavSet.ResetLocal ( );
        }
        else if ( Properties.Default.UserName != string.Empty &&
                  Properties.Default.UserName != ui.UserNameTextBox.Text &&
                  System.Windows.Forms.MessageBox.Show ( "Are you sure you want to change users?  This will reset your system\r\n" + "to an unsynchronized state?", "Reset User", MessageBoxButtons.YesNo, MessageBoxIcon.Warning )
                  == DialogResult.Yes ) {
          Properties.Default.UserName = ui.UserNameTextBox.Text;
          Properties.Default.Password = Security.Encrypt ( ui.PasswordTextBox.Text );
          Guid guid = System.Guid.NewGuid ( );
          Properties.Default.MachineGUID = guid.ToString ( ).ToUpper ( );
          FavSet.ResetLocal ( );
        }
        Properties.Default.AutoUpdates = ui.autoUpdatesCheckBox.Checked;
        Properties.Default.AutoSync = ui.checkBoxAutoSync.Checked;
        Properties.Default.UserProxy = ui.checkBoxProxyUse.Checked;
        Properties.Default.UserProxyAuth = ui.checkBoxProxyAuth.Checked;
        Properties.Default.ProxyAddr = ui.textBoxProxyAddr.Text;
        try {
          // UInt32.Parse throws on empty, non-numeric, negative or too-large text; for example
          // "8080" gives 8080, while "" is logged and stored as 0.
          Properties.Default.ProxyPort = UInt32.Parse ( ui.textBoxProxyPort.Text );
        }
        catch ( Exception e ) {
          Logger.Log.Error ( "Wrong port number. Set to 0", e );
          Properties.Default.ProxyPort = 0;
        }
        Properties.Default.ProxyUsr = ui.textBoxProxyUsr.Text;
        // The proxy password is re-encrypted from the box even when proxy authorization is off.
        Properties.Default.ProxyPwd = Security.Encrypt ( ui.textBoxProxyPwd.Text );
        Properties.Save ( );
      }
      // Disposal comes after the controls have been read, because the values above come from the
      // form's controls.
      ui.Dispose ( );

      return result;
    }

    /// <summary>
    /// The entered proxy values are placed in Properties.Default so the verification call runs with
    /// them. CancelEdit at the end discards those edits, so nothing persists unless OK is pressed.
    /// </summary>
    private void verifyButton_Click(object sender, System.EventArgs e) {
      Properties.Default.BeginEdit ( );
      try {
        Properties.Default.UserProxy = checkBoxProxyUse.Checked;
        Properties.Default.UserProxyAuth = checkBoxProxyAuth.Checked;
        Properties.Default.ProxyAddr = textBoxProxyAddr.Text;
        try {
          Properties.Default.ProxyPort = UInt32.Parse ( textBoxProxyPort.Text );
        }
        catch ( Exception except ) {
          Logger.Log.Error ( "Wrong port number. Set to 0", except );
          Properties.Default.ProxyPort = 0;
        }
        Properties.Default.ProxyUsr = textBoxProxyUsr.Text;
        Properties.Default.ProxyPwd = Security.Encrypt ( textBoxProxyPwd.Text );
        // The password is encrypted before sending, in the same form in which it is stored.
        if ( RemoteService.VerifyUserMessage ( UserNameTextBox.Text, Security.Encrypt ( PasswordTextBox.Text ) )) {
           MessageBox.Show ( "User successfully verified.", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information );
        }
      }
      catch ( Exception ex ) {
        MessageBox.Show ( "An error has occurred during verify!"+ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
      }
      // Reached after both success and a caught failure, because the catch swallows the exception.
      Properties.Default.CancelEdit ( );
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      if( disposing ) {
        if (components != null) {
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
    private void InitializeComponent() {
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager ( typeof ( SettingsForm ) );
      this.tabControl1 = new System.Windows.Forms.TabControl();
      this.generalTabPage = new System.Windows.Forms.TabPage();
      this.checkBoxAutoSync = new System.Windows.Forms.CheckBox();
      this.UserNameTextBox = new System.Windows.Forms.TextBox();
      this.autoUpdatesCheckBox = new System.Windows.Forms.CheckBox();
      this.verifyButton = new System.Windows.Forms.Button();
      this.PasswordTextBox = new System.Windows.Forms.TextBox();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.checkBoxProxyUse = new System.Windows.Forms.CheckBox();
      this.groupBoxProxy = new System.Windows.Forms.GroupBox();
      this.checkBoxProxyAuth = new System.Windows.Forms.CheckBox();
      this.textBoxProxyAddr = new System.Windows.Forms.TextBox();
      this.label7 = new System.Windows.Forms.Label();
      this.label8 = new System.Windows.Forms.Label();
      this.textBoxProxyPort = new System.Windows.Forms.TextBox();
      this.textBoxProxyUsr = new System.Windows.Forms.TextBox();
      this.label9 = new System.Windows.Forms.Label();
      this.label10 = new System.Windows.Forms.Label();
      this.textBoxProxyPwd = new System.Windows.Forms.TextBox();
      this.infoTabPage = new System.Windows.Forms.TabPage();
      this.restoreButton = new System.Windows.Forms.Button();
      this.changeFavDirButton = new System.Windows.Forms.Button();
      this.countTextBox = new System.Windows.Forms.TextBox();
      this.countLabel = new System.Windows.Forms.Label();
      this.revisionTextBox = new System.Windows.Forms.TextBox();
      this.revisionLabel = new System.Windows.Forms.Label();
      this.userAppDataTextBox = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.guidTextBox = new System.Windows.Forms.TextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.favsDirTextBox = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.adminTabPage = new System.Windows.Forms.TabPage();
      this.optionGroupBox = new System.Windows.Forms.GroupBox();
      this.radioButtonRemoveRemote = new System.Windows.Forms.RadioButton();
      this.radioButtonResetSystem = new System.Windows.Forms.RadioButton();
      this.performAdminActionButton = new System.Windows.Forms.Button();
      this.radioButtonRestoreBackup = new System.Windows.Forms.RadioButton();
      this.label6 = new System.Windows.Forms.Label();
      this.radioButtonReplaceRemote = new System.Windows.Forms.RadioButton();
      this.radioButtonReplaceLocal = new System.Windows.Forms.RadioButton();
      this.checkBoxUseProxy = new System.Windows.Forms.CheckBox();
      this.okButton = new System.Windows.Forms.Button();
      this.cancelButton = new System.Windows.Forms.Button();
      this.favsFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
      this.tabControl1.SuspendLayout();
      this.generalTabPage.SuspendLayout();
      this.groupBoxProxy.SuspendLayout();
      this.infoTabPage.SuspendLayout();
      this.adminTabPage.SuspendLayout();
      this.optionGroupBox.SuspendLayout();
      this.SuspendLayout();
      //
      // tabControl1
      //
      this.tabControl1.Controls.Add(this.generalTabPage);
      this.tabControl1.Controls.Add(this.infoTabPage);
      this.tabControl1.Controls.Add(this.adminTabPage);
      this.tabControl1.Location = new System.Drawing.Point(12, 14);
      this.tabControl1.Name = "tabControl1";
      this.tabControl1.SelectedIndex = 0;
      this.tabControl1.Size = new System.Drawing.Size(429, 309);
      this.tabControl1.TabIndex = 0;
      //
      // generalTabPage
      //
      this.generalTabPage.Controls.Add(this.checkBoxAutoSync);
      this.generalTabPage.Controls.Add(this.UserNameTextBox);
      this.generalTabPage.Controls.Add(this.autoUpdatesCheckBox);
      this.generalTabPage.Controls.Add(this.verifyButton);
      this.generalTabPage.Controls.Add(this.PasswordTextBox);
      this.generalTabPage.Controls.Add(this.label2);
      this.generalTabPage.Controls.Add(this.label1);
      this.generalTabPage.Controls.Add(this.checkBoxProxyUse);
      this.generalTabPage.Controls.Add(this.groupBoxProxy);
      this.generalTabPage.Location = new System.Drawing.Point(4, 22);
      this.generalTabPage.Name = "generalTabPage";
      this.generalTabPage.Size = new System.Drawing.Size(421, 283);
      this.generalTabPage.TabIndex = 0;
      this.generalTabPage.Text = "General";
      //
      // checkBoxAutoSync
      //
      this.checkBoxAutoSync.Location = new System.Drawing.Point(16, 248);
      this.checkBoxAutoSync.Name = "checkBoxAutoSync";
      this.checkBoxAutoSync.Size = new System.Drawing.Size(192, 24);
      this.checkBoxAutoSync.TabIndex = 6;
      this.checkBoxAutoSync.Text = "Synchronize Automatically";
      //
      // UserNameTextBox
      //
      this.UserNameTextBox.Location = new System.Drawing.Point(88, 32);
      this.UserNameTextBox.Name = "UserNameTextBox";
      this.UserNameTextBox.Size = new System.Drawing.Size(168, 20);
      this.UserNameTextBox.TabIndex = 0;
      this.UserNameTextBox.Text = "";
      //
      // autoUpdatesCheckBox
      //
      this.autoUpdatesCheckBox.Location = new System.Drawing.Point(16, 224);
      this.autoUpdatesCheckBox.Name = "autoUpdatesCheckBox";
      this.autoUpdatesCheckBox.Size = new System.Drawing.Size(234, 21);
      this.autoUpdatesCheckBox.TabIndex = 5;
      this.autoUpdatesCheckBox.Text = "Check for Updates Automatically";
      //
      // verifyButton
      //
      this.verifyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.verifyButton.Location = new System.Drawing.Point(272, 55);
      this.verifyButton.Name = "verifyButton";
      this.verifyButton.Size = new System.Drawing.Size(58, 24);
      this.verifyButton.TabIndex = 2;
      this.verifyButton.Text = "Verify";
      this.verifyButton.Click += new System.EventHandler(this.verifyButton_Click);
      //
      // PasswordTextBox
      //
      this.PasswordTextBox.Location = new System.Drawing.Point(88, 56);
      this.PasswordTextBox.Name = "PasswordTextBox";
      this.PasswordTextBox.PasswordChar = '*';
      this.PasswordTextBox.Size = new System.Drawing.Size(168, 20);
      this.PasswordTextBox.TabIndex = 1;
      this.PasswordTextBox.Text = "";
      //
      // label2
      //
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(24, 57);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(57, 16);
      this.label2.TabIndex = 2;
      this.label2.Text = "Password:";
      //
      // label1
      //
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(16, 32);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(64, 16);
      this.label1.TabIndex = 0;
      this.label1.Text = "User Name:";
      //
      // checkBoxProxyUse
      //
      this.checkBoxProxyUse.Location = new System.Drawing.Point(16, 80);
      this.checkBoxProxyUse.Name = "checkBoxProxyUse";
      this.checkBoxProxyUse.Size = new System.Drawing.Size(74, 24);
      this.checkBoxProxyUse.TabIndex = 3;
      this.checkBoxProxyUse.Text = "Use proxy";
      this.checkBoxProxyUse.CheckedChanged += new System.EventHandler(this.checkBoxProxyUse_CheckedChanged);
      //
      // groupBoxProxy
      //
      this.groupBoxProxy.Controls.Add(this.checkBoxProxyAuth);
      this.groupBoxProxy.Controls.Add(this.textBoxProxyAddr);
      this.groupBoxProxy.Controls.Add(this.label7);
      this.groupBoxProxy.Controls.Add(this.label8);
      this.groupBoxProxy.Controls.Add(this.textBoxProxyPort);
      this.groupBoxProxy.Controls.Add(this.textBoxProxyUsr);
      this.groupBoxProxy.Controls.Add(this.label9);
      this.groupBoxProxy.Controls.Add(this.label10);
      this.groupBoxProxy.Controls.Add(this.textBoxProxyPwd);
      this.groupBoxProxy.Location = new System.Drawing.Point(8, 88);
      this.groupBoxProxy.Name = "groupBoxProxy";
      this.groupBoxProxy.Size = new System.Drawing.Size(368, 128);
      this.groupBoxProxy.TabIndex = 4;
      this.groupBoxProxy.TabStop = false;
      //
      // checkBoxProxyAuth
      //
      this.checkBoxProxyAuth.Enabled = false;
      this.checkBoxProxyAuth.Location = new System.Drawing.Point(8, 48);
      this.checkBoxProxyAuth.Name = "checkBoxProxyAuth";
      this.checkBoxProxyAuth.Size = new System.Drawing.Size(128, 24);
      this.checkBoxProxyAuth.TabIndex = 2;
      this.checkBoxProxyAuth.Text = "Proxy authorization";
      this.checkBoxProxyAuth.CheckedChanged += new System.EventHandler(this.checkBoxProxyAuth_CheckedChanged);
      //
      // textBoxProxyAddr
      //
      this.textBoxProxyAddr.Enabled = false;
      this.textBoxProxyAddr.Location = new System.Drawing.Point(80, 24);
      this.textBoxProxyAddr.Name = "textBoxProxyAddr";
      this.textBoxProxyAddr.Size = new System.Drawing.Size(168, 20);
      this.textBoxProxyAddr.TabIndex = 0;
      this.textBoxProxyAddr.Text = "";
      //
      // label7
      //
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(32, 24);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(49, 16);
      this.label7.TabIndex = 0;
      this.label7.Text = "Address:";
      this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      //
      // label8
      //
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(264, 24);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(28, 16);
      this.label8.TabIndex = 2;
      this.label8.Text = "Port:";
      this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      //
      // textBoxProxyPort
      //
      this.textBoxProxyPort.Enabled = false;
      this.textBoxProxyPort.ImeMode = System.Windows.Forms.ImeMode.Off;
      this.textBoxProxyPort.Location = new System.Drawing.Point(304, 24);
      this.textBoxProxyPort.Name = "textBoxProxyPort";
      this.textBoxProxyPort.Size = new System.Drawing.Size(56, 20);
      this.textBoxProxyPort.TabIndex = 1;
      this.textBoxProxyPort.Text = "";
      //
      // textBoxProxyUsr
      //
      this.textBoxProxyUsr.Enabled = false;
      this.textBoxProxyUsr.Location = new System.Drawing.Point(80, 72);
      this.textBoxProxyUsr.Name = "textBoxProxyUsr";
      this.textBoxProxyUsr.Size = new System.Drawing.Size(168, 20);
      this.textBoxProxyUsr.TabIndex = 3;
      this.textBoxProxyUsr.Text = "";
      //
      // label9
      //
      this.label9.AutoSize = true;
      this.label9.Location = new System.Drawing.Point(8, 72);
      this.label9.Name = "label9";
      this.label9.Size = new System.Drawing.Size(64, 16);
      this.label9.TabIndex = 0;
      this.label9.Text = "User Name:";
      //
      // label10
      //
      this.label10.AutoSize = true;
      this.label10.Location = new System.Drawing.Point(16, 96);
      this.label10.Name = "label10";
      this.label10.Size = new System.Drawing.Size(57, 16);
      this.label10.TabIndex = 2;
      this.label10.Text = "Password:";
      //
      // textBoxProxyPwd
      //
      this.textBoxProxyPwd.Enabled = false;
      this.textBoxProxyPwd.Location = new System.Drawing.Point(80, 96);
      this.textBoxProxyPwd.Name = "textBoxProxyPwd";
      this.textBoxProxyPwd.PasswordChar = '*';
      this.textBoxProxyPwd.Size = new System.Drawing.Size(168, 20);
      this.textBoxProxyPwd.TabIndex = 4;
      this.textBoxProxyPwd.Text = "";
      //
      // infoTabPage
      //
      this.infoTabPage.Controls.Add(this.restoreButton);
      this.infoTabPage.Controls.Add(this.changeFavDirButton);
      this.infoTabPage.Controls.Add(this.countTextBox);
      this.infoTabPage.Controls.Add(this.countLabel);
      this.infoTabPage.Controls.Add(this.revisionTextBox);
      this.infoTabPage.Controls.Add(this.revisionLabel);
      this.infoTabPage.Controls.Add(this.userAppDataTextBox);
      this.infoTabPage.Controls.Add(this.label5);
      this.infoTabPage.Controls.Add(this.guidTextBox);
      this.infoTabPage.Controls.Add(this.label4);
      this.infoTabPage.Controls.Add(this.favsDirTextBox);
      this.infoTabPage.Controls.Add(this.label3);
      this.infoTabPage.Location = new System.Drawing.Point(4, 22);
      this.infoTabPage.Name = "infoTabPage";
      this.infoTabPage.Size = new System.Drawing.Size(421, 283);
      this.infoTabPage.TabIndex = 1;
      this.infoTabPage.Text = "Info";
      //
      // restoreButton
      //
      this.restoreButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.restoreButton.Location = new System.Drawing.Point(352, 13);
      this.restoreButton.Name = "restoreButton";
      this.restoreButton.Size = new System.Drawing.Size(56, 23);
      this.restoreButton.TabIndex = 11;
      this.restoreButton.Text = "Restore";
      this.restoreButton.Click += new System.EventHandler(this.restoreButton_Click);
      //
      // changeFavDirButton
      //
      this.changeFavDirButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.changeFavDirButton.Location = new System.Drawing.Point(288, 13);
      this.changeFavDirButton.Name = "changeFavDirButton";
      this.changeFavDirButton.Size = new System.Drawing.Size(56, 23);
      this.changeFavDirButton.TabIndex = 10;
      this.changeFavDirButton.Text = "Change";
      this.changeFavDirButton.Click += new System.EventHandler(this.changeFavDirButton_Click);
      //
      // countTextBox
      //
      this.countTextBox.Location = new System.Drawing.Point(80, 177);
      this.countTextBox.Name = "countTextBox";
      this.countTextBox.ReadOnly = true;
      this.countTextBox.Size = new System.Drawing.Size(160, 20);
      this.countTextBox.TabIndex = 9;
      this.countTextBox.Text = "";
      //
      // countLabel
      //
      this.countLabel.AutoSize = true;
      this.countLabel.Location = new System.Drawing.Point(7, 180);
      this.countLabel.Name = "countLabel";
      this.countLabel.Size = new System.Drawing.Size(38, 16);
      this.countLabel.TabIndex = 8;
      this.countLabel.Text = "Count:";
      //
      // revisionTextBox
      //
      this.revisionTextBox.Location = new System.Drawing.Point(80, 148);
      this.revisionTextBox.Name = "revisionTextBox";
      this.revisionTextBox.ReadOnly = true;
      this.revisionTextBox.Size = new System.Drawing.Size(160, 20);
      this.revisionTextBox.TabIndex = 7;
      this.revisionTextBox.Text = "";
      //
      // revisionLabel
      //
      this.revisionLabel.AutoSize = true;
      this.revisionLabel.Location = new System.Drawing.Point(7, 151);
      this.revisionLabel.Name = "revisionLabel";
      this.revisionLabel.Size = new System.Drawing.Size(51, 16);
      this.revisionLabel.TabIndex = 6;
      this.revisionLabel.Text = "Revision:";
      //
      // userAppDataTextBox
      //
      this.userAppDataTextBox.Location = new System.Drawing.Point(9, 87);
      this.userAppDataTextBox.Name = "userAppDataTextBox";
      this.userAppDataTextBox.ReadOnly = true;
      this.userAppDataTextBox.Size = new System.Drawing.Size(399, 20);
      this.userAppDataTextBox.TabIndex = 5;
      this.userAppDataTextBox.Text = "";
      //
      // label5
      //
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(5, 66);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(72, 16);
      this.label5.TabIndex = 4;
      this.label5.Text = "UserAppData";
      //
      // guidTextBox
      //
      this.guidTextBox.Location = new System.Drawing.Point(80, 117);
      this.guidTextBox.Name = "guidTextBox";
      this.guidTextBox.ReadOnly = true;
      this.guidTextBox.Size = new System.Drawing.Size(328, 20);
      this.guidTextBox.TabIndex = 3;
      this.guidTextBox.Text = "";
      //
      // label4
      //
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(5, 121);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(36, 16);
      this.label4.TabIndex = 2;
      this.label4.Text = "GUID:";
      //
      // favsDirTextBox
      //
      this.favsDirTextBox.Location = new System.Drawing.Point(9, 39);
      this.favsDirTextBox.Name = "favsDirTextBox";
      this.favsDirTextBox.ReadOnly = true;
      this.favsDirTextBox.Size = new System.Drawing.Size(399, 20);
      this.favsDirTextBox.TabIndex = 1;
      this.favsDirTextBox.Text = "";
      //
      // label3
      //
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(5, 18);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(113, 16);
      this.label3.TabIndex = 0;
      this.label3.Text = "IE Favorites Directory";
      //
      // adminTabPage
      //
      this.adminTabPage.Controls.Add(this.optionGroupBox);
      this.adminTabPage.Controls.Add(this.label6);
      this.adminTabPage.Controls.Add(this.radioButtonReplaceRemote);
      this.adminTabPage.Controls.Add(this.radioButtonReplaceLocal);
      this.adminTabPage.Location = new System.Drawing.Point(4, 22);
      this.adminTabPage.Name = "adminTabPage";
      this.adminTabPage.Size = new System.Drawing.Size(421, 283);
      this.adminTabPage.TabIndex = 2;
      this.adminTabPage.Text = "Admin";
      //
      // optionGroupBox
      //
      this.optionGroupBox.Controls.Add(this.radioButtonRemoveRemote);
      this.optionGroupBox.Controls.Add(this.radioButtonResetSystem);
      this.optionGroupBox.Controls.Add(this.performAdminActionButton);
      this.optionGroupBox.Controls.Add(this.radioButtonRestoreBackup);
      this.optionGroupBox.Location = new System.Drawing.Point(40, 64);
      this.optionGroupBox.Name = "optionGroupBox";
      this.optionGroupBox.Size = new System.Drawing.Size(232, 152);
      this.optionGroupBox.TabIndex = 17;
      this.optionGroupBox.TabStop = false;
      this.optionGroupBox.Text = "Option";
      //
      // radioButtonRemoveRemote
      //
      this.radioButtonRemoveRemote.Location = new System.Drawing.Point(16, 80);
      this.radioButtonRemoveRemote.Name = "radioButtonRemoveRemote";
      this.radioButtonRemoveRemote.Size = new System.Drawing.Size(152, 24);
      this.radioButtonRemoveRemote.TabIndex = 15;
      this.radioButtonRemoveRemote.Text = "Remove Remote Set";
      //
      // radioButtonResetSystem
      //
      this.radioButtonResetSystem.Location = new System.Drawing.Point(16, 24);
      this.radioButtonResetSystem.Name = "radioButtonResetSystem";
      this.radioButtonResetSystem.Size = new System.Drawing.Size(208, 24);
      this.radioButtonResetSystem.TabIndex = 0;
      this.radioButtonResetSystem.Text = "Reset System";
      //
      // performAdminActionButton
      //
      this.performAdminActionButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.performAdminActionButton.Location = new System.Drawing.Point(112, 112);
      this.performAdminActionButton.Name = "performAdminActionButton";
      this.performAdminActionButton.Size = new System.Drawing.Size(96, 23);
      this.performAdminActionButton.TabIndex = 14;
      this.performAdminActionButton.Text = "Perform Action";
      this.performAdminActionButton.Click += new System.EventHandler(this.performAdminActionButton_Click);
      //
      // radioButtonRestoreBackup
      //
      this.radioButtonRestoreBackup.Location = new System.Drawing.Point(16, 52);
      this.radioButtonRestoreBackup.Name = "radioButtonRestoreBackup";
      this.radioButtonRestoreBackup.Size = new System.Drawing.Size(144, 24);
      this.radioButtonRestoreBackup.TabIndex = 1;
      this.radioButtonRestoreBackup.Text = "Restore Local Backup";
      //
      // label6
      //
      this.label6.Location = new System.Drawing.Point(40, 24);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(336, 32);
      this.label6.TabIndex = 16;
      this.label6.Text = "The following options provide advanced administration.  They are typically not used for normal installations.";
      //
      // radioButtonReplaceRemote
      //
      this.radioButtonReplaceRemote.Location = new System.Drawing.Point(280, 72);
      this.radioButtonReplaceRemote.Name = "radioButtonReplaceRemote";
      this.radioButtonReplaceRemote.Size = new System.Drawing.Size(112, 32);
      this.radioButtonReplaceRemote.TabIndex = 2;
      this.radioButtonReplaceRemote.Text = "Replace remote set with local set";
      this.radioButtonReplaceRemote.Visible = false;
      //
      // radioButtonReplaceLocal
      //
      this.radioButtonReplaceLocal.Location = new System.Drawing.Point(280, 112);
      this.radioButtonReplaceLocal.Name = "radioButtonReplaceLocal";
      this.radioButtonReplaceLocal.Size = new System.Drawing.Size(112, 40);
      this.radioButtonReplaceLocal.TabIndex = 2;
      this.radioButtonReplaceLocal.Text = "Replace local set with remote set";
      this.radioButtonReplaceLocal.Visible = false;
      //
      // checkBoxUseProxy
      //
      this.checkBoxUseProxy.Location = new System.Drawing.Point(0, 0);
      this.checkBoxUseProxy.Name = "checkBoxUseProxy";
      this.checkBoxUseProxy.TabIndex = 0;
      //
      // okButton
      //
      this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.okButton.Location = new System.Drawing.Point(264, 336);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(80, 25);
      this.okButton.TabIndex = 0;
      this.okButton.Text = "OK";
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      //
      // cancelButton
      //
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.cancelButton.Location = new System.Drawing.Point(360, 336);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(80, 25);
      this.cancelButton.TabIndex = 1;
      this.cancelButton.Text = "Cancel";
      //
      // SettingsForm
      //
      this.AcceptButton = this.okButton;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(453, 371);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.tabControl1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "SettingsForm";
      this.ShowInTaskbar = false;
      this.Text = "Settings";
      this.Load += new System.EventHandler(this.SettingsForm_Load);
      this.Activated += new System.EventHandler(this.SettingsForm_Activated);
      this.tabControl1.ResumeLayout(false);
      this.generalTabPage.ResumeLayout(false);
      this.groupBoxProxy.ResumeLayout(false);
      this.infoTabPage.ResumeLayout(false);
      this.adminTabPage.ResumeLayout(false);
      this.optionGroupBox.ResumeLayout(false);
      this.ResumeLayout(false);
    }
    #endregion
    private System.Windows.Forms.CheckBox checkBoxUseProxy;
    /// <summary>
    /// Restore is disabled unless both original folder values are non-empty. The backup option
    /// follows whether the backup file exists.
    /// </summary>
    private void SettingsForm_Load(object sender, System.EventArgs e) {
      if ( Properties.Default.OrigShellFolders == string.Empty
        || Properties.Default.OrigUserShellFolders == string.Empty)
        restoreButton.Enabled = false;

      // In Firefox mode with a backup file present, neither branch applies, so the constructor's
      // disable stands.
      if ( !System.IO.File.Exists(Paths.BackupSet))
        radioButtonRestoreBackup.Enabled = false;
      else if ( Program.Mode != SystemMode.Firefox)
        radioButtonRestoreBackup.Enabled = true;
    }

    private void changeFavDirButton_Click ( object sender, System.EventArgs e ) {
      // The dialog is seeded from the registry, not the text box, so a second Change starts from
      // the saved folder.
      favsFolderBrowserDialog.SelectedPath = RegistrySettings.GetFavsFolder();
      if ( favsFolderBrowserDialog.ShowDialog() == DialogResult.OK ) {
        favsDirTextBox.Text = favsFolderBrowserDialog.SelectedPath;
        _favsDirChanged = true;
        _restoreFavsDir = false;
      }
    }

    /// <summary>
    /// The registry and service changes made here happen at click time; Show saves the Properties
    /// values afterwards.
    /// </summary>
    private void okButton_Click ( object sender, System.EventArgs e ) {
      if ( _favsDirChanged ) {
        RegistrySettings.SetFavsFolder ( favsDirTextBox.Text );
        FavSet.ResetLocal();
      }

      if ( _restoreFavsDir ) {
        RegistrySettings.SetFavsFolder ( Properties.Default.OrigShellFolders, Properties.Default.OrigUserShellFolders );
        FavSet.ResetLocal ( );
      }

      // In Firefox mode the auto-sync choice is stored only in Properties, with no registry entry
      // or service change.
      if ( checkBoxAutoSync.Checked ) {
        if ( Program.Mode != SystemMode.Firefox ) {
          RegistrySettings.AddAutoSync ( );
          Program.RunService ( );
        }
      }
      else {
        if ( Program.Mode != SystemMode.Firefox ) {
          RegistrySettings.RemoveAutoSync ( );
          Program.KillService ( );
        }
      }
    }

    /// <summary>
    /// Only the text box and flag change here; the registry write waits for OK, so Cancel undoes
    /// the restore.
    /// </summary>
    private void restoreButton_Click(object sender, System.EventArgs e) {
      if ( System.Windows.Forms.MessageBox.Show ( "Are you sure you want to restore the location of your Favorites folder to\n" + Properties.Default.OrigShellFolders + "?", "Restore", MessageBoxButtons.YesNo ) == DialogResult.No ) {
        return;
      }
      favsDirTextBox.Text = Properties.Default.OrigShellFolders;
      _restoreFavsDir = true;
    }

    /// <summary>
    /// The three radio buttons share optionGroupBox, so at most one is checked; with none checked,
    /// nothing happens.
    /// </summary>
    private void performAdminActionButton_Click(object sender, System.EventArgs e) {
      if ( radioButtonResetSystem.Checked ) {
        if ( System.Windows.Forms.MessageBox.Show ( "Reset system to unsynchronized state?", "Reset System", MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.Yes ) {
          FavSet.ResetLocal ( );
          // Re-reads the revision so the Info tab shows the value after the reset.
          revisionTextBox.Text = Properties.Default.RevisionNumber.ToString ( );
          System.Windows.Forms.MessageBox.Show ( "You system has been reset.", "Complete", MessageBoxButtons.OK, MessageBoxIcon.Information );
        }
      }
      if ( radioButtonRestoreBackup.Checked ) {
        if ( System.Windows.Forms.MessageBox.Show ( "Restore your original backup file and overwrite ALL current Favorites?", "Restore Backup", MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.Yes ) {
          FavSet.RestoreBackup ( );
          System.Windows.Forms.MessageBox.Show ( "Backup restoration complete.", "Complete", MessageBoxButtons.OK, MessageBoxIcon.Information );
        }
      }
      if ( radioButtonRemoveRemote.Checked ) {
        // Verification must succeed before the deletion prompt is shown.
        if ( RemoteService.VerifyUserMessage() ) {
          if ( System.Windows.Forms.MessageBox.Show ( "Are you sure you want to delete ALL your remote Favorites?", "Remove Remote", MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.Yes ) {
            Ixnelix.Remote.Service service = new Ixnelix.Remote.Service ( );
            // Stored credentials are used, not the text boxes, so unsaved edits in this dialog do
            // not apply. Codes -1 to -4 map to errors, and any other value counts as success.
            Int32 result = service.RemoveRemoteSet ( Properties.Default.UserName, Properties.Default.Password );
            if ( result == -1 )
              MessageBox.Show ( "An Error has occurred removing your remote master. Invalid User.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
            else if ( result == -2 )
              MessageBox.Show ( "Unable to remove remote set, Publications exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
            else if ( result == -3 )
              MessageBox.Show ( "Unable to remove remote set, Subscriptions exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
            else if ( result == -4 )
              MessageBox.Show ( "An Error has occurred removing your remote master.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error );
            else
              MessageBox.Show ( "Remote master set has been successfully deleted.", "Complete", MessageBoxButtons.OK, MessageBoxIcon.Information );
          }
        }
      }
    }

    private void SettingsForm_Activated(object sender, System.EventArgs e) {
      // Focus returns to the user name each time the form is activated, not only on first display.
      UserNameTextBox.Focus();
    }

    private void checkBoxProxyUse_CheckedChanged(object sender, EventArgs e) {
      // The address, port and authorization box follow "Use proxy". The credential fields need
      // both boxes checked, so unchecking "Use proxy" disables them even while authorization stays
      // checked.
      textBoxProxyAddr.Enabled =
      textBoxProxyPort.Enabled =
      checkBoxProxyAuth.Enabled = checkBoxProxyUse.Checked;
      textBoxProxyUsr.Enabled =
      textBoxProxyPwd.Enabled = ( checkBoxProxyAuth.Checked && checkBoxProxyUse.Checked );
    }

    private void checkBoxProxyAuth_CheckedChanged(object sender, EventArgs e) {
      // The same rule as in checkBoxProxyUse_CheckedChanged applies, so the order in which the two
      // boxes are toggled does not matter.
      textBoxProxyUsr.Enabled =
      textBoxProxyPwd.Enabled = ( checkBoxProxyAuth.Checked && checkBoxProxyUse.Checked );
    }
  }
}
