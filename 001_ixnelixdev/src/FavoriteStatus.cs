namespace Ixnelix
{
	public enum FavoriteStatus
	{
		Master = 10,
		Deleted = 666,
		NotDelete = 555,
	}	
}
