/*
 * Defines the commands a command line can name: fifteen named commands plus a final None member.
 * The enum uses default numbering, so BrowseMode is 0 and None is 15.
 */
using System.Collections.Generic;
using System.Security.AccessControl;
using SCA=System.Configuration.Assemblies;

namespace Ixnelix
{
    /// <summary>
    /// List of command line commands.
    /// </summary>
    public enum CommandLineCommand
    {
        BrowseMode,
        Sync,
        GetReport,
        CallsNV,
        Crash,
        ConflictExists,
        CheckForBetaRelease,
        BetaRelease,
        OpenBrowser,
        DecryptMachineGuid,
        ReImportFavorites,
        FavoriteCount,
        TestIcons,
        SyncDate,
        CheckForUpdate,
        None
    }
}
