/*
 * End-to-end sync tests that run the client on one or two Machines sharing a user on the local web
 * service. Afterwards they read the server's XML store and the files each machine holds.
 * SettingsRevision lets a test poll the saved revision while the client may still be rewriting the
 * settings file.
 */
using System;
using System.Diagnostics;
using System.IO;
using Ixnelix.Remote;
using Xunit;

namespace Ixnelix.Tests
{
	public class SyncTests
	{
		static int SettingsRevision(Machine machine)
		{
			try
			{
				return machine.ReadSettings().RevisionNumber;
			}
			catch (Exception)
			{
				return -1; // being written
			}
		}

		[Fact]
		public void MainWindowSynchronizeSendsTheFavoritesFolder()
		{
			Machine machine = new Machine();
			machine.AddFavorite("Example.url", "http://example.com/");
			machine.AddFavorite("News/Daily.url", "http://news.example/daily");
			string user = Machine.NewUser();
			machine.SetUser(user, "pw");

			using (Process client = machine.Launch("Ixnelix.exe", ""))
			{
				// Return in the main window starts a synchronize; a revision above 0 shows it has
				// finished.
				Machine.Keys("Ixnelix.com", "Return");
				Assert.True(Machine.Eventually(() => SettingsRevision(machine) > 0));
				// Opens the File menu with alt+f and exits with x.
				Machine.Keys("Ixnelix.com", "alt+f", "x");
				Assert.Equal(0, Machine.WaitForExit(client));
			}
			string stored = Machine.Stored(user);
			Assert.Contains("<FavName>Example</FavName>", stored);
			// The stored XML indents each element by four spaces and keeps the favorite's folder
			// as one path delimited by backslashes.
			Assert.Contains("<Directory>\\News\\</Directory>\n    <FavName>Daily</FavName>\n    <Url>http://news.example/daily</Url>", stored);
			Assert.Contains("<DirName>News</DirName>", stored);
			FavData master = new FavData();
			master.ReadXml(Path.Combine(machine.DataPath, "LocalMaster.xml"));
			// After the sync, both favorites are in the local master copy.
			Assert.Equal(2, master.Favorite.Count);
		}

		[Fact]
		public void SilentSyncCarriesAddsAndDeletesBetweenTwoMachines()
		{
			string user = Machine.NewUser();
			Machine one = new Machine(), two = new Machine();
			one.AddFavorite("Example.url", "http://example.com/");
			one.AddFavorite("News/Daily.url", "http://news.example/daily");
			two.AddFavorite("Other.url", "http://other.example/");
			one.SetUser(user, "pw");
			two.SetUser(user, "pw");

			// The machines sync once each, in turn: the second gets the first one's favorites and
			// keeps its own.
			Assert.Equal(0, one.Client("/silent"));
			Assert.Equal(0, two.Client("/silent"));
			Assert.Contains("URL=http://example.com/", File.ReadAllText(Path.Combine(two.Favorites, "Example.url")));
			Assert.Contains("URL=http://news.example/daily", File.ReadAllText(Path.Combine(two.Favorites, "News/Daily.url")));
			Assert.True(File.Exists(Path.Combine(two.Favorites, "Other.url")));

			File.Delete(Path.Combine(one.Favorites, "Example.url"));
			Directory.Delete(Path.Combine(one.Favorites, "News"), true);
			// One deletes a file and a whole folder, and the next sync of two applies both
			// deletions.
			Assert.Equal(0, one.Client("/silent"));
			Assert.Equal(0, two.Client("/silent"));
			Assert.False(File.Exists(Path.Combine(two.Favorites, "Example.url")));
			Assert.False(Directory.Exists(Path.Combine(two.Favorites, "News")));
			Assert.True(File.Exists(Path.Combine(one.Favorites, "Other.url")));
			Assert.Contains("<Status>666</Status>", Machine.Stored(user));
		}

		[Fact]
		public void SilentSyncOfAnInvalidUserSendsNothing()
		{
			string user = Machine.NewUser();
			Machine owner = new Machine(), other = new Machine();
			owner.SetUser(user, "pw");
			Assert.Equal(0, owner.Client("/silent"));

			other.AddFavorite("Example.url", "http://example.com/");
			other.SetUser(user, "another");
			// A wrong password and an empty user both end with ExitCodes.InvalidUser, and Example
			// never reaches the server.
			Assert.Equal(ExitCodes.InvalidUser, other.Client("/silent"));
			other.SetUser("", "");
			Assert.Equal(ExitCodes.InvalidUser, other.Client("/silent"));
			Assert.DoesNotContain("Example", Machine.Stored(user));
		}

		[Fact]
		public void FirefoxSyncLeavesChangesInApplySetAndTheFavoritesFolderAlone()
		{
			string user = Machine.NewUser();
			Machine ie = new Machine(), firefox = new Machine();
			ie.AddFavorite("Example.url", "http://example.com/");
			ie.SetUser(user, "pw");
			Assert.Equal(0, ie.Client("/silent"));

			// The client gets Bookmark only from this hand-written LocalSet.xml, since the
			// Favorites folder stays empty.
			FavData local = new FavData();
			FavData.FavoriteRow row = local.Favorite.NewFavoriteRow();
			row.Directory = "\\";
			row.FavName = "Bookmark";
			row.Url = "http://bookmark.example/";
			row.UrlData = "[InternetShortcut]\r\nURL=http://bookmark.example/\r\n";
			row.SaveDate = new DateTime(2006, 5, 1);
			row.Status = (int)ChangeStatus.ToAdd;
			local.Favorite.Rows.Add(row);
			local.WriteXml(Path.Combine(firefox.DataPath, "LocalSet.xml"));
			Directory.CreateDirectory(firefox.Favorites);
			firefox.SetUser(user, "pw");

			Assert.Equal(0, firefox.Client("/firefox"));
			// The server's Example is written into ApplySet.xml, while nothing is created in the
			// Favorites folder.
			Assert.Contains("<FavName>Example</FavName>", File.ReadAllText(Path.Combine(firefox.DataPath, "ApplySet.xml")));
			Assert.Empty(Directory.GetFileSystemEntries(firefox.Favorites));
			Assert.Contains("<FavName>Bookmark</FavName>", Machine.Stored(user));
		}
	}
}
