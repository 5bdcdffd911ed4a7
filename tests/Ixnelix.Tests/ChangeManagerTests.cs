/*
 * Unit tests of ChangeManager's set arithmetic and of FavSet.ApplyChanges, built from FavSet
 * tables held in memory rather than from files. Two helpers add favorite and folder rows with a
 * chosen directory, name, save time and status. Each test lays out a master or remote set beside a
 * local set, runs one method, and asserts which rows and statuses come out. Only the ApplyChanges
 * test touches the disk, in a new temporary folder.
 */
using System;
using System.IO;
using Ixnelix.Remote;
using Xunit;

namespace Ixnelix.Tests
{
	public class ChangeManagerTests
	{
		/// <summary>
		/// These are the two save times the tests compare; of a pair of otherwise equal rows, the
		/// one saved at New is the newer.
		/// </summary>
		static readonly DateTime Old = new DateTime(2006, 1, 1), New = new DateTime(2006, 6, 1);

		static FavData.FavoriteRow Fav(FavSet set, string dir, string name, DateTime saved, int status)
		{
			return (FavData.FavoriteRow)set.Favorites.Rows.Add(dir, name, "http://" + name + ".example/", "[InternetShortcut]\r\nURL=http://" + name + ".example/", saved, status);
		}

		/// <summary>
		/// Every folder row gets the Old save time, so the folder tests vary only the path and the
		/// status. Folder paths here begin with two backslashes, while favorite directories begin
		/// with one.
		/// </summary>
		static FavData.DirectoryRow Dir(FavSet set, string dir, string name, int status)
		{
			return (FavData.DirectoryRow)set.Directories.Rows.Add(dir, name, Old, status);
		}

		/// <summary>
		/// Codes from two enums share the one Status column, so both are kept as plain ints for the
		/// comparisons.
		/// </summary>
		const int ToAdd = (int)ChangeStatus.ToAdd, Master = (int)FavoriteStatus.Master;

		[Fact]
		public void GetChangeSetFindsDeletesInsertsAndTheNewerSave()
		{
			FavSet master = new FavSet(), local = new FavSet();
			Fav(master, "\\", "Gone", Old, Master);
			Fav(master, "\\", "Same", Old, Master);
			Fav(master, "\\", "EditedHere", Old, Master);
			Fav(master, "\\", "EditedThere", New, Master);
			Fav(local, "\\", "Same", Old, Master);
			Fav(local, "\\", "EditedHere", New, ToAdd);
			Fav(local, "\\", "EditedThere", Old, ToAdd);
			Fav(local, "\\", "Added", Old, ToAdd);

			// Of the eight rows, Gone is only in master and comes out Deleted. Same is equal on
			// both sides and is left out. The two edited rows come back with the newer save, and
			// Added comes back as ToAdd, which makes four rows.
			FavSet changes = ChangeManager.GetChangeSet(master, local);

			Assert.Equal(4, changes.Favorites.Count);
			Assert.Equal((int)FavoriteStatus.Deleted, changes.Favorites.FindByDirectoryFavName("\\", "Gone").Status);
			Assert.Equal(New, changes.Favorites.FindByDirectoryFavName("\\", "EditedHere").SaveDate);
			// EditedThere was saved later in master, so master's row, with its Master status, is
			// the one returned.
			Assert.Equal(Master, changes.Favorites.FindByDirectoryFavName("\\", "EditedThere").Status);
			Assert.Equal(ToAdd, changes.Favorites.FindByDirectoryFavName("\\", "Added").Status);
			Assert.Null(changes.Favorites.FindByDirectoryFavName("\\", "Same"));
		}

		[Fact]
		public void GetChangeSetDeletesMissingFoldersAndTakesMasterEmptyAsMaster()
		{
			FavSet master = new FavSet(), local = new FavSet();
			Dir(master, "\\\\Gone\\", "Gone", Master);
			Dir(master, "\\\\Kept\\", "Kept", Master);
			Dir(local, "\\\\Kept\\", "Kept", (int)FavoriteStatus.MasterEmpty);
			Dir(local, "\\\\Added\\", "Added", ToAdd);

			// Kept differs only by MasterEmpty against Master, and the result reports it as
			// Master.
			FavSet changes = ChangeManager.GetChangeSet(master, local);

			Assert.Equal((int)FavoriteStatus.Deleted, changes.Directories.FindByDirectoryDirName("\\\\Gone\\", "Gone").Status);
			Assert.Equal(Master, changes.Directories.FindByDirectoryDirName("\\\\Kept\\", "Kept").Status);
			Assert.Equal(ToAdd, changes.Directories.FindByDirectoryDirName("\\\\Added\\", "Added").Status);
		}

		[Fact]
		public void MergeTakesTheNewerSaveAndTheServersFolderDeletesButKeepsAFolderHoldingANeverSynchronizedFavorite()
		{
			FavSet remote = new FavSet(), local = new FavSet();
			Fav(remote, "\\", "NewerThere", New, Master);
			Fav(remote, "\\", "NewerHere", Old, Master);
			Fav(local, "\\", "NewerThere", Old, ToAdd);
			Fav(local, "\\", "NewerHere", New, ToAdd);
			Dir(remote, "\\\\News\\", "News", (int)FavoriteStatus.NotDelete);
			Dir(remote, "\\\\Empty\\", "Empty", (int)FavoriteStatus.NotDelete);
			Dir(local, "\\\\News\\", "News", ToAdd);
			Dir(local, "\\\\Empty\\", "Empty", ToAdd);
			Fav(local, "\\News\\", "Fresh", Old, (int)FavoriteStatus.LocalOnly);
			Dir(remote, "\\\\Gone\\", "Gone", (int)FavoriteStatus.Deleted);
			Dir(remote, "\\\\Busy\\", "Busy", (int)FavoriteStatus.Deleted);
			Dir(local, "\\\\Gone\\", "Gone", ToAdd);
			Dir(local, "\\\\Busy\\", "Busy", ToAdd);
			Fav(local, "\\Busy\\Sub\\", "Fresh", Old, (int)FavoriteStatus.LocalOnly);

			// The remote favorites and folders go in as separate tables, while local goes in as a
			// whole FavSet.
			FavSet merged = ChangeManager.MergeChangeSet(remote.Favorites, remote.Directories, local);

			Assert.Equal(New, merged.Favorites.FindByDirectoryFavName("\\", "NewerThere").SaveDate);
			Assert.Equal(Master, merged.Favorites.FindByDirectoryFavName("\\", "NewerThere").Status);
			Assert.Equal(ToAdd, merged.Favorites.FindByDirectoryFavName("\\", "NewerHere").Status);
			// News comes back MasterEmpty rather than NotDelete because the LocalOnly favorite
			// Fresh sits in it; Empty holds nothing and keeps NotDelete.
			Assert.Equal((int)FavoriteStatus.MasterEmpty, merged.Directories.FindByDirectoryDirName("\\\\News\\", "News").Status);
			Assert.Equal((int)FavoriteStatus.NotDelete, merged.Directories.FindByDirectoryDirName("\\\\Empty\\", "Empty").Status);
			Assert.NotNull(merged.Favorites.FindByDirectoryFavName("\\News\\", "Fresh"));
			Assert.Equal((int)FavoriteStatus.Deleted, merged.Directories.FindByDirectoryDirName("\\\\Gone\\", "Gone").Status);
			// The server deletes Gone, but Busy holds a LocalOnly favorite two levels down, in
			// \Busy\Sub\, so it is kept as MasterEmpty; this shows nested folders are searched
			// too.
			Assert.Equal((int)FavoriteStatus.MasterEmpty, merged.Directories.FindByDirectoryDirName("\\\\Busy\\", "Busy").Status);
		}

		[Fact]
		public void SubtractSetsDropsWhatTheServerSentAlready()
		{
			FavSet derived = new FavSet(), remote = new FavSet();
			Fav(derived, "\\", "FromServer", Old, Master);
			Fav(derived, "\\", "Restatused", Old, ToAdd);
			Fav(derived, "\\", "Mine", Old, ToAdd);
			Fav(remote, "\\", "FromServer", Old, Master);
			Fav(remote, "\\", "Restatused", Old, Master);

			// Restatused matches by name but not by status, so it stays along with Mine. Only
			// FromServer, equal in status too, is dropped, which leaves two rows.
			FavSet submit = ChangeManager.SubtractSets(derived, remote);

			Assert.Equal(2, submit.Favorites.Count);
			Assert.Null(submit.Favorites.FindByDirectoryFavName("\\", "FromServer"));
		}

		[Fact]
		public void ApplyChangesCreatesAndDeletesFavoritesAndFolders()
		{
			// Each run gets a fresh folder under the temp path, so files left by earlier runs
			// cannot be found there.
			string root = Path.Combine(Path.GetTempPath(), "ixnelix-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "Gone"));
			File.WriteAllText(Path.Combine(root, "Old.url"), "[InternetShortcut]\r\nURL=http://old.example/");
			FavSet changes = new FavSet();
			Fav(changes, "\\", "Example", New, ToAdd);
			Fav(changes, "\\News\\", "Daily", New, ToAdd);
			Fav(changes, "\\", "Old", New, (int)ChangeStatus.ToDelete);
			// A 300-character name cannot become a file name. ApplyChanges returns it in its list
			// instead of failing the other rows.
			Fav(changes, "\\", new string('x', 300), New, ToAdd);
			Dir(changes, "\\\\Gone\\", "Gone", (int)ChangeStatus.ToDelete);

			// The favorite in \News\ needs a folder that does not exist yet, so ApplyChanges has
			// to create it.
			var tooLong = FavSet.ApplyChanges(changes.FavData, root);

			Assert.Equal(new[] { new string('x', 300) }, tooLong.ToArray());
			Assert.Contains("URL=http://Example.example/", File.ReadAllText(Path.Combine(root, "Example.url")));
			// The shortcut's last write time is set to the row's save time, not to the time the
			// file was written.
			Assert.Equal(New, File.GetLastWriteTime(Path.Combine(root, "News/Daily.url")));
			Assert.False(File.Exists(Path.Combine(root, "Old.url")));
			Assert.False(Directory.Exists(Path.Combine(root, "Gone")));
		}
	}
}
