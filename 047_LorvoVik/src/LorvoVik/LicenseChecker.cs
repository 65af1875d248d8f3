using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace LorvoVik
{
	/// <summary>
	/// Finds the licence of a product or studio that the licence activation tool keeps under
	/// "Software\VelteNor\Licenses\{guid}" (current user, then machine): the last year and release
	/// it covers ("LastQuarter", e.g. "20131") and the maker's signature of "{guid}|{LastQuarter}"
	/// ("Signature", base64). A licence counts only when the signature verifies with the maker's
	/// public key; without one the product is not licensed.
	/// </summary>
	public static class LicenseChecker
	{
		private const string LicensesKey = @"Software\VelteNor\Licenses\";
		private const string PublicKey = "<RSAKeyValue><Modulus>itqkZwSzb3ryrzGwd503I8DpMtegA8Uc7YJ/uo2BsGZz3fO4zDQGgCO2bX0EK5FialavQMFLSzKvzTdi0vSFWxWLo0xuSuaM9zen6vBOrRA3PkaJksUpHMqIymeHkT0HtEoCgRVN2+4Z7bkZH1j1Eqs85M95uafOf25zOB6Pe7s=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

		/// <summary>
		/// Gets the last year and release that the licence of a product covers.
		/// </summary>
		/// <param name="guid">the product's or studio's guid</param>
		/// <param name="isAdditional">true for a licence that the product lists beside its own and its studio's</param>
		/// <returns>false (year and version -1) when no valid licence is found</returns>
		public static bool GetLicenseLastQuarter(string guid, bool isAdditional, out int year, out int version)
		{
			year = version = -1;
			foreach (RegistryKey root in new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine })
			{
				try
				{
					using (RegistryKey key = root.OpenSubKey(LicensesKey + guid.ToLowerInvariant()))
					{
						string quarter = key == null ? null : key.GetValue("LastQuarter") as string;
						string signature = key == null ? null : key.GetValue("Signature") as string;
						int yearV;
						if (quarter != null && signature != null && quarter.Length == 5 && int.TryParse(quarter, out yearV)
							&& IsSigned(guid.ToLowerInvariant() + "|" + quarter, signature))
						{
							year = yearV / 10;
							version = yearV % 10;
							return true;
						}
					}
				}
				catch (Exception)
				{
					// an unreadable store holds no licence
				}
			}
			return false;
		}

		private static bool IsSigned(string data, string signature)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
			{
				rsa.FromXmlString(PublicKey);
				return rsa.VerifyData(Encoding.UTF8.GetBytes(data), new SHA1CryptoServiceProvider(), Convert.FromBase64String(signature));
			}
		}
	}
}
