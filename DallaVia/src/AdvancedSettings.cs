using System.Data.SqlClient;
using System.Windows.Forms;
using log4net;


namespace Ixnelix
{
}
