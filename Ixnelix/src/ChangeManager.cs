/*
 * Compares snapshots of favorites and folders held in FavSet tables and builds new FavSet results
 * from them. Rows are matched on directory plus name. AddRow copies each chosen row into the
 * result with a status that is either kept or overridden, so the input sets' rows are not changed.
 * GetChangeSet and GetDiffSet pick the newer side by SaveDate for favorites and by Status for
 * folders. SubtractSets keeps what the first set has that the second lacks. MergeChangeSet
 * combines server change tables with the local set, then shields folders that still hold
 * local-only content.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Ixnelix {
    class ChangeManager {
        /// <summary>
        /// Finds what changed between the last known master and the current local set. Favorites in
        /// the master but missing locally come back as Deleted, and new local favorites are copied
        /// as they are. When both sides hold a favorite, the later SaveDate wins; with equal dates,
        /// a differing Status or Url takes the local row. Folders are compared on Status only.
        /// </summary>
        public static FavSet GetChangeSet(FavSet localMaster, FavSet localSet) {
            // Writes each set's favorite row count to the trace output, paired with the set's
            // label.
            Trace.WriteLine("localMaster", localMaster.Favorites.Rows.Count.ToString());                        
            Trace.WriteLine("currentSet",localSet.Favorites.Rows.Count.ToString());

            FavSet changeSet = new FavSet();

            //Look for deletes
            foreach (Ixnelix.Remote.FavData.FavoriteRow masterRow in localMaster.Favorites) {
                if (localSet.Favorites.FindByDirectoryFavName(masterRow.Directory, masterRow.FavName) == null) {
                    // The copy is stamped Deleted whatever status the master row had.
                    AddRow(changeSet, masterRow, FavoriteStatus.Deleted);
                }
            }

            //Look for inserts and updates
            foreach (Ixnelix.Remote.FavData.FavoriteRow setRow in localSet.Favorites) {                
                Ixnelix.Remote.FavData.FavoriteRow masterRow = localMaster.Favorites.FindByDirectoryFavName(setRow.Directory, setRow.FavName);
                if (masterRow == null) {
                    AddRow(changeSet, setRow);
                } else if (setRow.SaveDate != masterRow.SaveDate){
                    if (setRow.SaveDate > masterRow.SaveDate) {
                        //must have been a local change.
                        AddRow(changeSet,setRow);
                    }
                    else {
                        //the master from the server is more recent
                        AddRow(changeSet, masterRow);
                    }
                } else {                    
                    // Equal SaveDates mean the favorite was not re-saved on either side, so only a
                    // changed Status or Url puts it in the result; other columns are not compared.
                    if (setRow.Status != masterRow.Status || setRow.Url != masterRow.Url) {
                        AddRow(changeSet, setRow);
                    }
                }
            }

            //Look for directory deletes
            foreach (Ixnelix.Remote.FavData.DirectoryRow masterRow in localMaster.Directories) {
                // Folders are matched on parent path plus folder name; a master folder absent
                // locally is reported as Deleted.
                if (localSet.Directories.FindByDirectoryDirName(masterRow.Directory, masterRow.DirName) == null) {
                    AddRow(changeSet, masterRow, FavoriteStatus.Deleted);
                }
            }

            //Look for directory updates and inserts              
            foreach (Ixnelix.Remote.FavData.DirectoryRow setRow in localSet.Directories) {
                Ixnelix.Remote.FavData.DirectoryRow masterRow = localMaster.Directories.FindByDirectoryDirName(setRow.Directory, setRow.DirName);
                if (masterRow == null) {
                    AddRow(changeSet, setRow);                    
                } else if (setRow.Status != masterRow.Status && setRow.Status != (int)FavoriteStatus.MasterEmpty) {
                    AddRow(changeSet, setRow);
                } else if (setRow.Status == (int)FavoriteStatus.MasterEmpty) {
                    //this case is an update of the Master we can take a direct update....
                    AddRow(changeSet, setRow, FavoriteStatus.Master);
                }
            }

            return changeSet;
        }

        /// <summary>
        /// Compares two sets in both directions. Favorites present in only one set are copied with
        /// their own status. Shared favorites with different SaveDates take the newer row, and
        /// equal dates with a differing Status or Url take setTwo's row. Identical rows are left
        /// out.
        /// </summary>
        public static FavSet GetDiffSet(FavSet setOne, FavSet setTwo) {
            FavSet diffSet = new FavSet();

            foreach (Ixnelix.Remote.FavData.FavoriteRow setRowOne in setOne.Favorites) {
                Ixnelix.Remote.FavData.FavoriteRow setRowTwo = setTwo.Favorites.FindByDirectoryFavName(setRowOne.Directory, setRowOne.FavName);
                if (setRowTwo == null) {
                    AddRow(diffSet, setRowOne);
                }
                else if (setRowTwo.SaveDate != setRowOne.SaveDate) {
                    if (setRowTwo.SaveDate > setRowOne.SaveDate) {
                        AddRow(diffSet, setRowTwo);
                    }
                    else {
                        AddRow(diffSet, setRowOne);
                    }
                }
                else {
                    if (setRowTwo.Status != setRowOne.Status || setRowTwo.Url != setRowOne.Url) {
                        AddRow(diffSet, setRowTwo);
                    }
                }
            }

            foreach (Ixnelix.Remote.FavData.FavoriteRow setRowTwo in setTwo.Favorites) {
                if (setOne.Favorites.FindByDirectoryFavName(setRowTwo.Directory, setRowTwo.FavName) == null) {
                    AddRow(diffSet, setRowTwo);
                }
            }

            foreach (Ixnelix.Remote.FavData.DirectoryRow setRowOne in setOne.Directories) {
                Ixnelix.Remote.FavData.DirectoryRow setRowTwo = setTwo.Directories.FindByDirectoryDirName(setRowOne.Directory, setRowOne.DirName);
                if (setRowTwo == null) {
                    AddRow(diffSet, setRowOne);
                }
                else if (setRowTwo.Status != setRowOne.Status && setRowTwo.Status != (int)FavoriteStatus.MasterEmpty) {                    
                    AddRow(diffSet, setRowTwo);
                } else if (setRowOne.Status == (int)FavoriteStatus.LocalOnly && setRowTwo.Status == (int)FavoriteStatus.MasterEmpty) {
                    AddRow(diffSet, setRowTwo, FavoriteStatus.Master);
                }
            }

            foreach (Ixnelix.Remote.FavData.DirectoryRow setRowTwo in setTwo.Directories) {
                if (setOne.Directories.FindByDirectoryDirName(setRowTwo.Directory, setRowTwo.DirName) == null) {
                    AddRow(diffSet, setRowTwo);
                }
            }

            return diffSet;
        }

       

        /// <summary>
        /// Keeps the rows of setOne that setTwo lacks or holds with a different Status, each copied
        /// with setOne's own values; SaveDate, Url and rows found only in setTwo play no part. For
        /// example, a favorite that is Master in setOne and Deleted in setTwo is returned as
        /// Master.
        /// </summary>
        public static FavSet SubtractSets(FavSet setOne, FavSet setTwo){
            FavSet diffSet = new FavSet();

            foreach (Ixnelix.Remote.FavData.FavoriteRow setRowOne in setOne.Favorites) {
                Ixnelix.Remote.FavData.FavoriteRow setRowTwo = setTwo.Favorites.FindByDirectoryFavName(setRowOne.Directory, setRowOne.FavName);
                if (setRowTwo == null) {
                    AddRow(diffSet, setRowOne);
                }
                else if (setRowTwo.Status != setRowOne.Status) {
                    AddRow(diffSet, setRowOne);
                }                                
            }

            foreach (Ixnelix.Remote.FavData.DirectoryRow setRowOne in setOne.Directories) {
                Ixnelix.Remote.FavData.DirectoryRow setRowTwo = setTwo.Directories.FindByDirectoryDirName(setRowOne.Directory, setRowOne.DirName);
                if (setRowTwo == null) {
                    AddRow(diffSet, setRowOne);
                }
                else if (setRowTwo.Status != setRowOne.Status) {
                    AddRow(diffSet, setRowOne);
                }
            }

            return diffSet;
        }

        /// <summary>
        /// Combines the server's favorite and folder change tables with the local set. A favorite
        /// in both takes the server row when its SaveDate is equal or later, and the local row
        /// otherwise; rows on only one side are carried over unchanged. Favorites must be merged
        /// first, because the folder pass searches mergeSet.Favorites for local-only entries.
        /// </summary>
        public static FavSet MergeChangeSet(Ixnelix.Remote.FavData.FavoriteDataTable changeSet, Ixnelix.Remote.FavData.DirectoryDataTable changeDirSet, FavSet localSet) {
            FavSet mergeSet = new FavSet();
            
            //both changes made
            foreach (Ixnelix.Remote.FavData.FavoriteRow changeRow in changeSet) {
                Ixnelix.Remote.FavData.FavoriteRow localRow = localSet.Favorites.FindByDirectoryFavName(changeRow.Directory, changeRow.FavName);
                if (localRow == null) {
                    AddRow(mergeSet, changeRow);            
                } else if (changeRow.SaveDate >= localRow.SaveDate) {
                    AddRow(mergeSet, changeRow);           
                } else {
                    AddRow(mergeSet, localRow);                    
                }
            }

            //local only row
            foreach (Ixnelix.Remote.FavData.FavoriteRow localRow in localSet.Favorites) {
                Ixnelix.Remote.FavData.FavoriteRow changeRow = changeSet.FindByDirectoryFavName(localRow.Directory, localRow.FavName);
                if (changeRow == null) {
                  AddRow(mergeSet, localRow);  
                }
            }

            //directory changes made
            foreach (Ixnelix.Remote.FavData.DirectoryRow changeRow in changeDirSet) {
                Ixnelix.Remote.FavData.DirectoryRow localRow = 
                    localSet.Directories.FindByDirectoryDirName(changeRow.Directory, 
						changeRow.DirName);
                if (localRow == null) {
                    AddRow(mergeSet, changeRow);               
                } else if (changeRow.Status == (int)FavoriteStatus.NotDelete) {
                    //.NotDelete indicates that there is a local favorite neading this directory.
                    //check to see if a favorite is being added within this directory
                    bool deleteTheDirectory = false;
                    foreach (Ixnelix.Remote.FavData.FavoriteRow fRow in mergeSet.Favorites)
                    {
                        // The favorite's directory gets a leading backslash before it is compared
                        // with the folder path, as in the final pass. Only a favorite directly in
                        // this folder matches, not one in a subfolder.
                        if ((int)FavoriteStatus.LocalOnly == fRow.Status && 
                            "\\"+fRow.Directory == changeRow.Directory)
                        {
                            Logger.Log.Info("Folder has never synchronized favorite: " + changeRow.Directory);
                            deleteTheDirectory = true;
                            break;
                        }
                    }
                    // With no local-only favorite found, the server's NotDelete row is taken;
                    // otherwise the local folder row is kept but stamped NotDelete.
                    if (!deleteTheDirectory)
                    {
                        AddRow(mergeSet, changeRow);
                    }
                    else
                    {
                        AddRow(mergeSet, localRow, FavoriteStatus.NotDelete);
                    }                    
                } else {
                    //this will take the server's deletes and pass them to the client...
                    //these will then be rolled up to the master.
                    AddRow(mergeSet, changeRow);
                }
            }

            //directory local only rows
            foreach (Ixnelix.Remote.FavData.DirectoryRow localRow in localSet.Directories) {
                Ixnelix.Remote.FavData.DirectoryRow changeRow = changeDirSet.FindByDirectoryDirName(localRow.Directory, localRow.DirName);
                if (changeRow == null) {
                    AddRow(mergeSet, localRow);
                }
            }


            //if a never synchronized folder lies within a folder marked NotDelete
            //or deleted by the server, keep that folder intact for now.
            foreach (Ixnelix.Remote.FavData.DirectoryRow fRow in mergeSet.Directories)
            {
                // These last two passes run after every row is merged. They demote to MasterEmpty
                // any NotDelete or Deleted folder whose Directory is a prefix of a local-only
                // entry's directory. Example: a LocalOnly folder row with Directory \Work\Tools
                // gives IndexOf 0 against a Deleted row with Directory \Work, which becomes
                // MasterEmpty.
                if ((int)FavoriteStatus.LocalOnly == fRow.Status)
                {
                    foreach (Ixnelix.Remote.FavData.DirectoryRow dRow in mergeSet.Directories)
                    {
                        string dr = fRow.Directory;
                        if (((int)FavoriteStatus.NotDelete == dRow.Status || (int)FavoriteStatus.Deleted == dRow.Status) &&
                        dr.IndexOf(dRow.Directory) == 0)
                        {
                            Logger.Log.Debug("Can't delete this folder. Folder has never synchronized favorite in child folder: " + dRow.Directory);
                            dRow.Status = (int)FavoriteStatus.MasterEmpty;
                        }
                    }
                }
            }

            //look for never synchronized favorites in folders marked NotDelete
            //or deleted by the server, and keep those folders intact
            foreach (Ixnelix.Remote.FavData.FavoriteRow fRow in mergeSet.Favorites)
            {
                if ((int)FavoriteStatus.LocalOnly == fRow.Status)
                {
                    foreach (Ixnelix.Remote.FavData.DirectoryRow dRow in mergeSet.Directories)
                    {
                        // The same prefix test is applied to local-only favorites after adding the
                        // leading backslash. A favorite in Work\Tools becomes \Work\Tools and
                        // matches a folder row whose Directory is \Work.
                        string dr = "\\" + fRow.Directory;
                        if (((int)FavoriteStatus.NotDelete == dRow.Status || (int)FavoriteStatus.Deleted == dRow.Status) &&
                        dr.IndexOf(dRow.Directory) == 0)
                        {
                            Logger.Log.Debug("Can't delete this folder. Folder has never synchronized favorite in child folder: " + dRow.Directory);
                            dRow.Status = (int)FavoriteStatus.MasterEmpty;
                        }
                    }
                }
            }
            return mergeSet;
        }

        /// <summary>
        /// Copies a favorite into the target set, keeping the status it already has.
        /// </summary>
        private static void AddRow(FavSet favSet, Ixnelix.Remote.FavData.FavoriteRow row) {
            AddRow(favSet, row, (FavoriteStatus)row.Status);
        }

        /// <summary>
        /// Adds a new row built from a copy of the source row's values to the target table, then
        /// overwrites its Status; the source row and its table stay unchanged.
        /// </summary>
        private static void AddRow(FavSet favSet, Ixnelix.Remote.FavData.FavoriteRow row, FavoriteStatus status) {
            Ixnelix.Remote.FavData.FavoriteRow setRow = (Ixnelix.Remote.FavData.FavoriteRow)favSet.Favorites.Rows.Add(row.ItemArray);
            setRow.Status = (int)status;
        }

        private static void AddRow(FavSet favSet, Ixnelix.Remote.FavData.DirectoryRow row) {
            AddRow(favSet, row, (FavoriteStatus)row.Status);
        }

        /// <summary>
        /// Folder counterpart of the favorite copy: the row's values go into a new Directories row
        /// whose Status is then replaced.
        /// </summary>
        private static void AddRow(FavSet favSet, Ixnelix.Remote.FavData.DirectoryRow row, FavoriteStatus status) {
            Ixnelix.Remote.FavData.DirectoryRow setRow = (Ixnelix.Remote.FavData.DirectoryRow)favSet.Directories.Rows.Add(row.ItemArray);
            setRow.Status = (int)status;
        }
    }
}
