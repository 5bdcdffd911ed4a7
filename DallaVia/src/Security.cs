using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Ixnelix
{
	/// <summary>
	/// A utility functions for encrypting/decrypting
	/// strings based on the Triple-DES algorithm
	/// </summary>
	public class Security
	{
		////////////////////////////////////////////////////////////////
		// 
		//              Methods and Implementation
		//

		public Security()
		{
		}



		////////////////////////////////////////////////////////////////
		// 
		//              Top Public Methods
		// 

		// Encrypt a string. Returns the result as a hex string.
		public static string Encrypt(string stringData)
		{
			return Transform(stringData, true);
		}

		// Decrypt a hex string. Returns the original string.
		public static string Decrypt(string hexString)
		{
			return Transform(hexString, false);
		}

		/// <summary>
		/// Any failure returns an empty string, so callers cannot tell bad input from empty data.
		/// </summary>
		private static string Transform(string data, bool encrypt)
		{
			try
			{
				byte[] bytesToTransform, 
				transformedBytes;
				if(encrypt)
					bytesToTransform = Encoding.Default.GetBytes(data);
				else
					bytesToTransform = ToBytes(data);
				MemoryStream memStreamData = new MemoryStream();

				TripleDESCryptoServiceProvider cryptoProvider =
							 new TripleDESCryptoServiceProvider(); 

				// TripleDES takes a 24-byte key and an 8-byte IV; the same pair must be used to
				// encrypt and decrypt.
				byte[] key = Encoding.ASCII.GetBytes("REPLACE_WITH_24_BYTE_KEY");
				byte[] iv = Encoding.ASCII.GetBytes("IV_8BYTE");

				ICryptoTransform transform;
				if(encrypt)
					transform = cryptoProvider.CreateEncryptor(key,iv);
				else
					transform = cryptoProvider.CreateDecryptor(key,iv);

				CryptoStream cryptoStream = new CryptoStream(memStreamData, 
					transform, CryptoStreamMode.Write);
				// now write to the crypto stream, which will then be accessible through the memory stream
				cryptoStream.Write(bytesToTransform, 0, bytesToTransform.Length);
				// Close flushes the final padded block; reading the memory stream earlier would
				// miss it.
				cryptoStream.Close();

				// store the crypto bytes into the transformed bytes
				// first get the actual bytes from the progressive memory stream
				transformedBytes = memStreamData.ToArray();			

				// Padding makes the output a multiple of 8 bytes, so each block becomes 16
				// uppercase hex digits.
				if(encrypt)
				{
					// since the binary data should be converted to a string, a hex
					// string is easily readable, less chars besides how would you
					// know what binary data was really meant for or actual text data
					return BitConverter.ToString(transformedBytes).Replace("-", "");
				}
				else
				{
					// Each byte becomes one char, while encryption used the system code page, so
					// only ASCII text round-trips exactly.
					StringBuilder sb = new StringBuilder();
					foreach(byte b in transformedBytes)
						sb.Append(Convert.ToChar(b));
					return sb.ToString();
				}

			} 
			catch
			{
				return "";
			}
		} // end Transform

		////////////////////////////////////////////////////////////////
		//
		//              Formatting and utility methods
		//
		public static byte[] ToBytes(string hexString)
		{
			try
			{
				// Dashes are stripped, so BitConverter-style input such as 0A-FF also parses.
				hexString = hexString.Replace("-", "");
				// With an odd length, Substring on the last char throws and the catch returns an
				// empty array.
				int nchars = (int)Math.Ceiling(hexString.Length / 2.0);
				byte[] b = new byte[nchars];

				for(int i=0; i<hexString.Length; i+=2)
					b[i/2] = Convert.ToByte(int.Parse(hexString.Substring(i, 2), System.Globalization.NumberStyles.AllowHexSpecifier));

				return b;
			}
			catch
			{
				byte[] b = new byte[0];
				return b;
			}
		}
	}
}
