using System.Security.Principal;
using System.Windows.Forms;

namespace Ixnelix
{
	public enum UserStatus
	{
		InvalidUser = 0,
		MasterExists = 1,
		NoMaster = 2,

	}
	public enum SystemMode 
	{
		IE = 0, 
		Firefox = 1,
		Options = 2
	}
}
