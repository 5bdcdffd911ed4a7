namespace Ixnelix
{
	public enum FavoriteStatus
	{
		Master = 10,
		Deleted = 666,
		NotDelete = 555,
		MasterEmpty = 777,
		LocalOnly = 1,
	}	

	/// <summary>
	/// What a change set asks of a favorite: scans mark rows ToAdd, the same value as
	/// LocalOnly (never synchronized); deletes are marked Deleted, the same value as ToDelete.
	/// </summary>
	public enum ChangeStatus
	{
		/// <summary>
		/// These values are tied to FavoriteStatus, so renumbering FavoriteStatus changes what
		/// ToAdd and ToDelete store.
		/// </summary>
		ToAdd = FavoriteStatus.LocalOnly,
		ToDelete = FavoriteStatus.Deleted,
	}
}
