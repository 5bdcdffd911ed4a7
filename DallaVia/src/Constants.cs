namespace Ixnelix
{
	/// <summary>
	/// Summary description for Constants.
	/// </summary>
	class Constants
	{
		/// <summary>
		/// Empty class; creating an instance has no effect.
		/// </summary>
		public Constants()
		{
		}
	}
}
