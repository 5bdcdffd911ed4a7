/*
 * Keeps the settings as the first row of a Settings dataset. The dataset is read from the XML
 * config file in the user data folder the first time the class is used, and gets a default row
 * when the file is missing or has no rows. Default is that shared row, and Save writes the whole
 * dataset back without its schema.
 */
using System;
using System.Data;
using System.IO;

namespace Ixnelix
{
	/// <summary>
	/// Provides strongly typed interface to the Settings database
	/// </summary>
	public class Properties
	{
		public static Settings.MainRow Default = null;
		private static string _configPathname = Paths.Settings;
		private static Settings _settings = new Settings();
		
		static Properties()
		{
			if(File.Exists(_configPathname) == false)
			{
				// if it doesn't exist then initialize the defaults and write the file
				InitDefaults();
			}
			else
			{
				Load();
				if(_settings.Main.Rows.Count == 0)
					InitDefaults();
			}
		}

		#region Private Methods

		private static void InitDefaults()
		{
			if(_settings.Main.Rows.Count == 0)
			{
				Default = _settings.Main.NewMainRow();
				_settings.Main.AddMainRow(Default);
			}
			// These defaults exist only in memory until Save writes the dataset.
			Default.LastSyncDate = DateTime.Parse("1/1/2006");
			Default.AutoUpdates = true;
			Default.AutoSync = false;
		}

		private static void Load()
		{
			_settings.ReadXml(_configPathname, XmlReadMode.IgnoreSchema);
			
			if(_settings.Main.Rows.Count > 0)
				Default = _settings.Main[0];
			else
				InitDefaults();
		}
		#endregion

		#region Public Methods

		public static void Save()
		{
			_settings.WriteXml(_configPathname, XmlWriteMode.IgnoreSchema);
		}

		public static System.Net.IWebProxy GetProxySettings()
		{
			if(Default.IsUserProxyNull())
				return null;
			if(Default.UserProxy == false)
				return null;
			// The proxy URI uses the http scheme with the stored address and port. Credentials are
			// attached only when proxy authentication is on, and the stored password is decrypted
			// first.
			UriBuilder builder = new UriBuilder( "http", Default.ProxyAddr, (int)Default.ProxyPort);
			string proxyAddr = builder.ToString();
			System.Net.IWebProxy webProxy = new System.Net.WebProxy(proxyAddr);
			if(Default.UserProxyAuth == false)
				return webProxy;

			System.Net.NetworkCredential credentials = new System.Net.NetworkCredential(Default.ProxyUsr, Security.Decrypt(Default.ProxyPwd));
			webProxy.Credentials = credentials;
			return webProxy;
		}
		#endregion
	}
}
