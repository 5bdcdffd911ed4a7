/*
 * Tests of the private favorites list. One drives the client's Privates dialog and checks that the
 * checked items stay off the server while staying on disk. The others read and apply the list in
 * process. Those share Paths.NoSyncList and the local set files of the current user's data folder,
 * so each writes or deletes them first. Set builds five ToAdd favorites in three folders, one of
 * them nested, for the removal methods to work on.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Ixnelix.Remote;
using Xunit;

namespace Ixnelix.Tests
{
	public class PrivatesTests
	{
		[Fact]
		public void PrivatesKeepsCheckedFavoritesOffTheServer()
		{
			Machine machine = new Machine();
			machine.AddFavorite("Example.url", "http://example.com/");
			machine.AddFavorite("News/Daily.url", "http://news.example/daily");
			machine.AddFavorite("News/Weekly.url", "http://news.example/weekly");
			string user = Machine.NewUser();
			machine.SetUser(user, "pw");
			// A first silent sync fills the tree, so the dialog has items to check.
			Assert.Equal(0, machine.Client("/silent"));
			string noSyncList = Path.Combine(machine.DataPath, "NoSyncList.txt");

			using (Process client = machine.Launch("Ixnelix.exe", ""))
			{
				// The points are within the main window: the Settings menu, then its Privates
				// item.
				Machine.Click("Ixnelix.com", 54, 10, 65, 86);             // Settings > Privates
				// Space checks two tree items, and shift+Tab and Return close the dialog; the list
				// asserted after exit shows which items they were.
				Machine.Keys("Private Favorites", "Down", "Down", "space", "Down", "space", "shift+Tab", "Return");
				Assert.True(Machine.Eventually(() => File.Exists(noSyncList)));
				machine.AddFavorite("Other.url", "http://other.example/");
				Machine.Click("Ixnelix.com", 250, 110);                   // Synchronize
				// A revision above 1 shows that a sync after the first one has finished.
				Assert.True(Machine.Eventually(() => machine.ReadSettings().RevisionNumber > 1));
				Machine.Click("Ixnelix.com", 14, 10, 27, 29);             // File > Exit
				Assert.Equal(0, Machine.WaitForExit(client));
			}
			// The folder line ends in a backslash, and the file line has no .url extension.
			Assert.Equal(new[] { "\\News\\", "\\Example" }, File.ReadAllLines(noSyncList));
			string stored = Machine.Stored(user);
			// Daily and Weekly, the favorites of the private folder, are kept off the server along
			// with the folder itself.
			Assert.DoesNotContain("Example", stored);
			Assert.DoesNotContain("Daily", stored);
			Assert.DoesNotContain("Weekly", stored);
			Assert.DoesNotContain("News", stored);
			Assert.Contains("Other", stored);
			Assert.True(File.Exists(Path.Combine(machine.Favorites, "Example.url")));
			Assert.True(File.Exists(Path.Combine(machine.Favorites, "News/Weekly.url")));
		}

		static void Write(string path, params string[] lines)
		{
			// Creates the parent folder first, as the data folder may not exist yet.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines);
		}

		static FavSet Set()
		{
			FavSet set = new FavSet();
			foreach (string[] fav in new[] { new[] { "\\", "Example" }, new[] { "\\", "Other" }, new[] { "\\News\\", "Daily" }, new[] { "\\News\\Sport\\", "Match" }, new[] { "\\Work\\", "Plan" } })
				set.Favorites.Rows.Add(fav[0], fav[1], "http://x/", "", DateTime.Now, (int)ChangeStatus.ToAdd);
			set.Directories.Rows.Add("\\\\News\\", "News", DateTime.Now, (int)ChangeStatus.ToAdd);
			set.Directories.Rows.Add("\\\\News\\Sport\\", "Sport", DateTime.Now, (int)ChangeStatus.ToAdd);
			set.Directories.Rows.Add("\\\\Work\\", "Work", DateTime.Now, (int)ChangeStatus.ToAdd);
			return set;
		}

		[Fact]
		public void NoSyncListLinesAreFilesOrFoldersAndAFolderHoldsItsSubfolders()
		{
			// A line ending in a backslash is a folder, and the %u escape is read as the character
			// it names, as the first assert shows.
			Write(Paths.NoSyncList, "\\News\\", "\\Caf%u00e9");
			Privates files = new Privates(), dirs = new Privates();
			files.LoadFiles();
			dirs.LoadDirs();

			// Both loaders turn the list's leading backslash into two, the form the folder rows
			// use.
			Assert.Equal(new[] { "\\\\Caf\u00e9" }, files.ToArray());
			Assert.Equal(new[] { "\\\\News\\" }, dirs.ToArray());
			// Containment goes by whole folder segment: Sport under News is inside News, but
			// Newsletters is not, though it starts with the same letters.
			Assert.True(dirs.ContainsDirectory("\\\\News\\Sport\\"));
			Assert.False(dirs.ContainsDirectory("\\\\Newsletters\\"));
		}

		[Fact]
		public void RemovePrivatesFromLocalSetDropsPrivateFilesAndWholeFoldersInBothModes()
		{
			Write(Paths.NoSyncList, "\\News\\", "\\Example");
			try
			{
				// The removal is checked under both run modes. RunMode is static, so finally puts
				// back GUIMode for the other tests.
				foreach (ProgramMode mode in new[] { ProgramMode.GUIMode, ProgramMode.SimpleMode })
				{
					Program.RunMode = mode;
					Set().Save(Paths.LocalSet);
					FavSet local = FavSet.RemovePrivatesFromLocalSet();
					// Example is private by name, and Daily and Match go with News and its Sport
					// subfolder. That leaves Other and Plan, and only the Work folder.
					Assert.Equal(new[] { "Other", "Plan" }, Names(local));
					Assert.Equal(1, local.Directories.Count);
				}
			}
			finally
			{
				Program.RunMode = ProgramMode.GUIMode;
			}
		}

		[Fact]
		public void RemoveFromMasterForgetsFavoritesNoLongerPrivate()
		{
			// Deleted so that a list left by another test plays no part.
			File.Delete(Paths.NoSyncList);
			Set().Save(Paths.LocalMaster);
			// Each entry removes only its own row. The Work entry drops the folder row but leaves
			// its Plan favorite, and the News\Daily entry leaves Match.
			FavSet.RemoveFromMaster(new ArrayList { "\\\\Example", "\\\\News\\Daily", "\\\\Work\\" });

			FavSet master = new FavSet();
			master.Load(Paths.LocalMaster);
			Assert.Equal(new[] { "Other", "Match", "Plan" }, Names(master));
			Assert.Null(master.Directories.FindByDirectoryDirName("\\\\Work\\", "Work"));
		}

		static string[] Names(FavSet set)
		{
			ArrayList names = new ArrayList();
			foreach (FavData.FavoriteRow row in set.Favorites)
				names.Add(row.FavName);
			return (string[])names.ToArray(typeof(string));
		}
	}
}
