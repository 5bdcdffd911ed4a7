/*
 * Runs one favorites sync and reports progress through an optional MainForm. SyncFavs builds the
 * local set, downloads remote changes since the stored revision, and merges them into the local
 * set. It then works out which changes to upload and which to apply locally, and submits them. On
 * success it applies the local changes, rewrites the local master and saves the new revision. A
 * null form leaves every status and step message only in the log.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Ixnelix
{
	public delegate void ProgressStepDelegate(string status);

	public class Synchronizer
	{
		private ProgressStepDelegate _step = null;
		private StatusBar _statusBar = null;

		/// <summary>
		/// With a null form both hooks stay null, so SetStep and SetStatusBar only log.
		/// </summary>
		public Synchronizer(MainForm form)
		{
			if(null != form)
			{
				_step = form.Step;
				_statusBar = form.mainStatusBar;
			}
		}

		/// <summary>
		/// Panels 0 to 5 are written during a sync, so the form's status bar must have at least six
		/// panels.
		/// </summary>
		public void SetStatusBar(int panel, string text)
		{
			Logger.Log.Info(panel + ":" + text);
			if(null != _statusBar)
			{
				_statusBar.Panels[panel].Text = text;
			}
		}

		public void SetStep(string text)
		{
			Logger.Log.Info(text);
			if(null != _step)
			{
				_step(text);
			}
		}
		
		public void SyncFavs()
		{
			DateTime startDate = DateTime.Now;
			int newRevision = -1;
			DateTime lastSyncDate = DateTime.MinValue;
			bool changeMade = false;

			try
			{
				// Returning here leaves Program.ExitCode untouched and skips the revision update
				// and the update check.
				if(!RemoteService.VerifyUserMessage())
					return;
				
				// Create a backup of the set if it doesn't exist
				if(!File.Exists(Paths.BackupSet))
				{
					SetStep("Creating backup set");
					FavSet.CreateLocalSet(Paths.BackupSet);					
				}

				// Create the local set
				SetStep("Creating local set");
				FavSet localSet = null;
				// In Firefox mode the local set is loaded from the file at Paths.LocalSet rather
				// than built by CreateLocalSet.
				if(Program.Mode == SystemMode.Firefox)
				{
					localSet = new FavSet();
					localSet.Load(Paths.LocalSet);
				}
				else
				{
					localSet = FavSet.CreateLocalSet(Paths.LocalSet);					
				}

				if(newRevision == -1)
				{  
					localSet = FavSet.RemovePrivatesFromLocalSet();
				}
                
				// Display the number of favs
				SetStatusBar(0, "LS:" + localSet.Favorites.Count);

				// Get the Remote changeset
				SetStep("Downloading remote changes");
				// The request starts from the revision saved by the last successful submit.
				FavSet remoteChangeSet = RemoteService.GetChangeSet(Properties.Default.RevisionNumber);
				if(null == remoteChangeSet)
				{
					if(Program.RunMode == ProgramMode.GUIMode)
						MessageBox.Show("Unable to retrieve remote changes.", "Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
					Program.ExitCode = ExitCodes.GeneralSyncError;
					return;
				}
				remoteChangeSet.Save(Paths.RemoteChangeSet);
				SetStatusBar(1, "RCS:" + remoteChangeSet.Favorites.Count);

				// Merge the Remote CS against the current set
				FavSet derivedChangeSet = null;
				SetStep("Merging remote changes");
				// The remote changes are merged into localSet. The merged set is later written as
				// the new master, diffed against the old master and diffed against localSet.
				FavSet mergeSet = ChangeManager.MergeChangeSet(remoteChangeSet.Favorites, remoteChangeSet.Directories, localSet);
				mergeSet.Save(Paths.MergeSet);
				SetStatusBar(2, "MG:" + mergeSet.Favorites.Count);

				// Diff current set with the local master to derive changes
				if(File.Exists(Paths.LocalMaster))
				{
					Logger.Log.Info("LocalMaster exists, getting change set");
					FavSet localMasterSet = new FavSet();
					localMasterSet.Load(Paths.LocalMaster);
					SetStatusBar(3, "M:" + localMasterSet.Favorites.Count);

					derivedChangeSet = ChangeManager.GetChangeSet(localMasterSet, mergeSet);
				}
				else
				{
					// Without a master file, the whole merged set counts as changes. This is why
					// the no-change branch can write derivedChangeSet as the master.
					derivedChangeSet = mergeSet;
				}

				// Derive the diff between mergeset and localset
				FavSet localChangeSet = ChangeManager.GetDiffSet(localSet, mergeSet);

				// Create changeset that needs to be uploaded
				FavSet submitChangeSet = ChangeManager.SubtractSets(derivedChangeSet, remoteChangeSet); 
				submitChangeSet.Save(Paths.SubmitChangeSet);
				SetStatusBar(4, "SS:" + submitChangeSet.FavData.Favorite.Count);
				derivedChangeSet.Save(Paths.LocalChangeSet);
				SetStatusBar(5, "LCS:" + derivedChangeSet.FavData.Favorite.Count);

				// A change in favorites or directories, either to apply locally or to submit,
				// triggers the submit and apply path.
				if(localChangeSet.Favorites.Count > 0 || (submitChangeSet.Favorites.Count > 0))
					changeMade = true;

				// Check for Child folder changes
				if(localChangeSet.Directories.Count > 0 || (submitChangeSet.Directories.Count > 0))
					changeMade = true;

				if(changeMade)
				{
					// Submit the ChangeSet
					newRevision = RemoteService.SubmitChangeSet(submitChangeSet);
					// A negative revision aborts before anything is applied locally or the
					// revision is stored.
					if(newRevision < 0)
					{
						if(Program.RunMode == ProgramMode.GUIMode)
							MessageBox.Show("Error submitting changes to server.", "Error", MessageBoxButtons.OK,MessageBoxIcon.Error);
						Logger.Log.Error("Error submitting changes to server. New Revision number is " + newRevision);
						Program.ExitCode = ExitCodes.BadNewRevision;
						return;
					}

					// Apply changes
					SetStep("Applying changes");
					localChangeSet.Save(Paths.ApplySet);
					// The apply set is saved in every mode but written into the favorites folder
					// only in IE mode.
					if(Program.Mode == SystemMode.IE)
					{
                        ArrayList names = FavSet.ApplyChanges(localChangeSet.FavData, RegistrySettings.GetFavsFolder());
                        if(names.Count > 0 && Program.RunMode == ProgramMode.GUIMode)
                        {
                            string badList = string.Empty;
                            foreach(string name in names)
                            {
                                string crop = name;
                                // A 42-character name is shown as its first 30 characters followed
                                // by "...".
                                if(crop.Length > 30)
                                    crop = crop.Substring(0, 30) + "...";
                                badList += crop + "\r\n";
                            }
                            MessageBox.Show("The following links have names or folders that are too long and were not created:\r\n\r\n" + badList + "\r\n\r\nSee the FAQ at Ixnelix.com for more information.", "Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
                        }

					}
					CreateMaster(mergeSet);

					// Save the new sync time if changes were made
					lastSyncDate = Properties.Default.LastSyncDate;
					Properties.Default.LastSyncDate = DateTime.Now;
					Properties.Save();
				}
				else 
				{
					lastSyncDate = Properties.Default.LastSyncDate;
					if(!File.Exists(Paths.LocalMaster))
					{
						CreateMaster(derivedChangeSet);
					}
				}
			}
			catch(Exception ex)
			{
				Program.ShowErrorDialog(ex);
				Logger.Exception(ex);
				Program.ExitCode = ExitCodes.GeneralSyncError;
				return;
			}

			// This point is reached only without an exception or an early return, so newRevision
			// here is the non-negative value from SubmitChangeSet.
			if(changeMade)
			{
				// Update revision number if changes were made
				Properties.Default.RevisionNumber = newRevision;
				Properties.Save();
			}
				
			SetStep("Complete : " + DateTime.Now.Subtract(startDate));

			if(Properties.Default.AutoUpdates)
			{
				// For example, a previous sync 30 hours ago gives 30 > 24 and starts the updater.
				// A sync 5 hours ago does not.
				if(DateTime.Now.Subtract(lastSyncDate).TotalHours > 24 && Program.Mode != SystemMode.Firefox)
				{
					WebUpdate.CheckForUpdates();
				}
			}


		}

		private void CreateMaster(FavSet mergeSet)
		{
			SetStep("Creating Master");
			// Deleted entries are removed first, so LastFavCount and the saved master hold only
			// live favorites.
			mergeSet.RemoveDeleted();
			if(File.Exists(Paths.LocalMaster))
			{
				// If the Save below throws, no master file is left, and the next sync takes the
				// no-master path.
				File.Delete(Paths.LocalMaster);
			}
			Properties.Default.LastFavCount = mergeSet.Favorites.Count;
			Properties.Save();
			mergeSet.Save(Paths.LocalMaster);
		}
	}
}
