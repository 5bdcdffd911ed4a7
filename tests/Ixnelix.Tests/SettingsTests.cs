/*
 * Tests of the client's settings. The Options dialog and the Help menu are driven in a launched
 * client, while RegistrySettings, Properties and FavSet's reset and backup are called in process.
 * The in-process tests seed the current HOME with new Machine(HOME), so the registry and the
 * Favorites folder they touch exist. They put back shared values they change, such as the
 * Favorites folder and the proxy switch. ServiceRuns looks for a DallaVia.exe process by its
 * command line.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Microsoft.Win32;
using Xunit;

namespace Ixnelix.Tests
{
	public class SettingsTests
	{
		static bool ServiceRuns()
		{
			// pgrep exits with 0 only when some process's command line matches.
			Process pgrep = Process.Start("pgrep", "-f bin/DallaVia.exe");
			pgrep.WaitForExit();
			return pgrep.ExitCode == 0;
		}

		[Fact]
		public void OptionsSavesGeneralSettingsAndStartsAndStopsTheService()
		{
			Machine machine = new Machine();
			// The Run key's values, as the file-based registry under the home folder keeps them;
			// the test reads them back to find the autostart entry.
			string run = Path.Combine(machine.Home, ".mono/registry/CurrentUser/software/microsoft/windows/currentversion/run/values.xml");
			string user = Machine.NewUser();

			using (Process options = machine.Launch("Ixnelix.exe", "/options"))
			{
				Machine.Click("Settings", 238, 76);
				Machine.Type("Settings", user);
				Machine.Click("Settings", 238, 101);
				Machine.Type("Settings", "pw");
				// Checks Use proxy, then clicks into the Address box.
				Machine.Click("Settings", 45, 126, 238, 156);           // Use proxy, Address
				Machine.Type("Settings", "p.x");
				Machine.Click("Settings", 453, 156);                     // Port
				Machine.Keys("Settings", "BackSpace");
				// The port box is emptied and a letter is typed, and the assert below finds the
				// saved port to be 0.
				Machine.Type("Settings", "a");
				Machine.Click("Settings", 45, 294, 388, 349);            // Synchronize Automatically, OK
				Assert.Equal(0, Machine.WaitForExit(options));
			}
			Settings.MainRow saved = machine.ReadSettings();
			Assert.Equal(user, saved.UserName);
			// The password is saved encrypted and decrypts back to what was typed.
			Assert.Equal("pw", Security.Decrypt(saved.Password));
			Assert.NotEqual("pw", saved.Password);
			Assert.True(saved.UserProxy);
			Assert.Equal("p.x", saved.ProxyAddr);
			Assert.Equal(0UL, saved.ProxyPort);
			Assert.True(saved.AutoSync);
			Assert.Contains("DallaVia.exe", File.ReadAllText(run));
			// Ticking Synchronize Automatically both adds the Run entry and starts the service at
			// once.
			Assert.True(Machine.Eventually(ServiceRuns));

			using (Process options = machine.Launch("Ixnelix.exe", "/options"))
			{
				// Clicking the same checkbox again clears it, which removes the Run entry and
				// stops the service.
				Machine.Click("Settings", 45, 294, 388, 349);
				Assert.Equal(0, Machine.WaitForExit(options));
			}
			Assert.DoesNotContain("DallaVia.exe", File.ReadAllText(run));
			Assert.True(Machine.Eventually(() => !ServiceRuns()));
			Assert.False(machine.ReadSettings().AutoSync);
		}

		[Fact]
		public void HelpChecksForUpdatesAndShowsAbout()
		{
			Machine machine = new Machine();
			// The updater logs into bin, its working folder, so the log is deleted first to tell
			// this run's call apart.
			string log = Path.Combine(Machine.Bin, "IxnelixUpdater.log");
			File.Delete(log);
			using (Process client = machine.Launch("Ixnelix.exe", ""))
			{
				Machine.Click("Ixnelix.com", 97, 10, 120, 29);           // Help > Check for Updates
				Assert.True(Machine.Eventually(() => File.Exists(log)));
				Machine.Click("Ixnelix.com", 97, 10, 110, 48);           // Help > About
				Machine.Click("About", 190, 124);                        // OK
				Machine.Click("Ixnelix.com", 14, 10, 27, 29);            // File > Exit
				Assert.Equal(0, Machine.WaitForExit(client));
			}
			// Check for Updates starts the updater with /checknow.
			Assert.Contains("/checknow", File.ReadAllText(log));
		}

		[Fact]
		public void SetFavsFolderKeepsTheFirstOriginalFolders()
		{
			new Machine(Environment.GetEnvironmentVariable("HOME"));
			string original = RegistrySettings.GetFavsFolder();
			// With OrigShellFolders emptied, the first SetFavsFolder call records the folder it
			// replaces.
			Properties.Default.OrigShellFolders = "";
			try
			{
				RegistrySettings.SetFavsFolder("/tmp/first");
				// The second call must not overwrite the recorded originals with /tmp/first.
				RegistrySettings.SetFavsFolder("/tmp/second");
				Assert.Equal("/tmp/second", RegistrySettings.GetFavsFolder());
				Assert.Equal("/tmp/second", Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Explorer\User Shell Folders").GetValue("Favorites"));
				Assert.Equal(original, Properties.Default.OrigShellFolders);
				Assert.Equal(original, Properties.Default.OrigUserShellFolders);

				RegistrySettings.AddAutoSync();
				Assert.EndsWith("DallaVia.exe", (string)Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").GetValue("Ixnelix AutoSync"));
				RegistrySettings.RemoveAutoSync();
				Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run").GetValue("Ixnelix AutoSync"));
			}
			finally
			{
				// Restores the folder read at the start, so later tests find the seeded one.
				RegistrySettings.SetFavsFolder(original, original);
			}
		}

		[Fact]
		public void ProxySettingsFollowTheProxyChoices()
		{
			Properties.Default.UserProxy = false;
			// With UserProxy off, no proxy is returned at all.
			Assert.Null(Properties.GetProxySettings());

			Properties.Default.UserProxy = true;
			Properties.Default.ProxyAddr = "proxy.example";
			Properties.Default.ProxyPort = 3128;
			Properties.Default.UserProxyAuth = false;
			WebProxy proxy = (WebProxy)Properties.GetProxySettings();
			Assert.Equal(new Uri("http://proxy.example:3128/"), proxy.Address);
			// Without UserProxyAuth, the proxy carries no credentials.
			Assert.Null(proxy.Credentials);

			Properties.Default.UserProxyAuth = true;
			Properties.Default.ProxyUsr = "me";
			// The proxy password is kept encrypted in the properties and is decrypted into the
			// credentials.
			Properties.Default.ProxyPwd = Security.Encrypt("secret");
			NetworkCredential credentials = (NetworkCredential)Properties.GetProxySettings().Credentials;
			Assert.Equal("me", credentials.UserName);
			Assert.Equal("secret", credentials.Password);
			// Switched off again, because Properties.Default is shared with other in-process
			// tests.
			Properties.Default.UserProxy = false;
		}

		[Fact]
		public void ResetLocalAndRestoreBackup()
		{
			Machine machine = new Machine(Environment.GetEnvironmentVariable("HOME"));
			foreach (string file in Directory.GetFiles(machine.Favorites))
				File.Delete(file);
			File.Delete(Paths.NoSyncList);
			machine.AddFavorite("Kept.url", "http://kept.example/");
			machine.AddFavorite("News/Daily.url", "http://news.example/daily");
			// BackupSet and LocalSet are both written while Daily exists; afterwards Daily is
			// deleted and Later is added.
			FavSet.CreateLocalSet(Paths.BackupSet);
			FavSet.CreateLocalSet(Paths.LocalSet);
			File.Delete(Path.Combine(machine.Favorites, "News/Daily.url"));
			machine.AddFavorite("Later.url", "http://later.example/");
			Properties.Default.RevisionNumber = 7;

			// ResetLocal sets the revision to 0 and deletes LocalSet.
			FavSet.ResetLocal();
			Assert.Equal(0, Properties.Default.RevisionNumber);
			Assert.False(File.Exists(Paths.LocalSet));

			// RestoreBackup rewrites the Favorites folder from BackupSet: Daily comes back, and
			// Later, added since the backup, is removed.
			FavSet.RestoreBackup();
			Assert.Contains("URL=http://news.example/daily", File.ReadAllText(Path.Combine(machine.Favorites, "News/Daily.url")));
			Assert.False(File.Exists(Path.Combine(machine.Favorites, "Later.url")));
		}
	}
}
