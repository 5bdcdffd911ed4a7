using System.Windows.Forms;
using Microsoft.Win32;
using System.Security.Cryptography;
using log4net;
using log4net.Layout;
using log4net.Appender;
using log4net.Filter;
using log4net.Config;


namespace Ixnelix
{
    /// <summary>
    /// The status for a given favorite ID with respect to the user.
    /// </summary>
    public enum FavoriteStatus
    {
        Master = 10,
        Deleted = 666,
        NotDelete = 555
    }

    /// <summary>
    /// The status for a given user with the Web server.
    /// </summary>
    public enum UserStatus
    {
        /// <summary>
        /// InvalidUser is 0, which is what an unset UserStatus field or default(UserStatus) holds.
        /// </summary>
        InvalidUser = 0,
        MasterExists = 1,
        NoMaster = 2
    }
}
