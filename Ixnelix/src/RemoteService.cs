/*
 * Wraps each web-service call for the rest of the client. Every call builds a fresh Service with
 * the proxy from Properties and sends the stored user name and password. GetChangeSet wraps the
 * reply in a FavSet. RemovePrivates gathers the private rows of the local Favorites folder into a
 * new FavData before sending them.
 */
using System;
using System.Data;
using System.Net;
using System.Windows.Forms;
using Ixnelix.Remote;

namespace Ixnelix
{
	/// <summary>
	/// The client's calls of the Ixnelix web service, made as the user of the settings file.
	/// </summary>
	public class RemoteService
	{
		private static Service CreateService()
		{
			Service service = new Service();
			IWebProxy proxy = Properties.GetProxySettings();
			// A null proxy leaves Service with its default proxy.
			if (proxy != null)
			{
				service.Proxy = proxy;
			}
			return service;
		}

		public static bool VerifyUserMessage()
		{
			return VerifyUserMessage(Properties.Default.UserName, Properties.Default.Password);
		}

		public static bool VerifyUserMessage(string userName, string encryptedPassword)
		{
			UserStatus status = (UserStatus)CreateService().VerifyUser(userName, encryptedPassword);
			// Only InvalidUser counts as failure; every other status returns true. The dialog
			// appears only in GUI mode, so other run modes only log and set the exit code.
			if (status == UserStatus.InvalidUser)
			{
				Logger.Log.Error("Invalid user: " + userName);
				Program.ExitCode = ExitCodes.InvalidUser;
				if (Program.RunMode == ProgramMode.GUIMode)
				{
					MessageBox.Show("Invalid user name or password.\r\nPlease check your user name and password in Settings > General.", "Invalid User", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				return false;
			}
			return true;
		}

		public static FavSet GetChangeSet(int revision)
		{
			FavData changeSet = CreateService().GetChangeSet(Properties.Default.UserName, Properties.Default.Password, revision);
			if (changeSet == null)
			{
				return null;
			}
			return new FavSet(changeSet);
		}

		public static int SubmitChangeSet(FavSet changeSet)
		{
			return CreateService().SubmitChangeSet(Properties.Default.UserName, Properties.Default.Password, changeSet.FavData);
		}

		/// <summary>
		/// Drops the favorites and directories of the NoSyncList from the user's remote set.
		/// </summary>
		public static int RemovePrivates()
		{
			FavSet all = new FavSet();
			all.Create(RegistrySettings.GetFavsFolder());
			FavData privates = new FavData();
			foreach (DataRow row in all.PrivateRows())
			{
				// Rows.Add with ItemArray fills values by position. The source row's table must
				// therefore have the same name and column order as the FavData table it is copied
				// into.
				privates.Tables[row.Table.TableName].Rows.Add(row.ItemArray);
			}
			return CreateService().RemovePrivates(Properties.Default.UserName, Properties.Default.Password, privates);
		}
	}
}
