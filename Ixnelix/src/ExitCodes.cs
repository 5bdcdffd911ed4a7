using System;

namespace Ixnelix
{
	/// <summary>
	/// Application exit codes
	/// </summary>
	public class ExitCodes
	{
		/// <summary>
		/// Invalid profile.
		/// </summary>
		public const Int32 InvalidFavSetPath = 0x2;

		/// <summary>
		/// Crash in the main try/catch block so log
		/// </summary>
		public const Int32 MainTryCatchError = 0x3;

		/// <summary>
		/// Ixnelix self update failed
		/// </summary>
		public const Int32 BadNewRevision = 0x4;

		/// <summary>
		/// General sync error
		/// </summary>
		public const Int32 GeneralSyncError = 0x5;

		/// <summary>
		/// Invalid user.
		/// </summary>
		public const Int32 InvalidUser = 0x6;
	}
}
