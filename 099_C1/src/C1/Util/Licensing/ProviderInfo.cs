using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace C1.Util.Licensing
{
	/// <summary>
	/// Serves as the nested class for all LicenseProviderAttribute-derived classes.
	/// </summary>
	public partial class ProviderInfo
	{
		private static bool _nagged;
		private string _licToken;
		private Type _type;
		private Component _component;

		/// <summary>
		/// Initializes a new instance of the ProviderInfo class.
		/// </summary>
		public ProviderInfo(Type type, Component instance)
		{
			_type = type;
			_component = instance;
		}

		/// <summary>
		/// Gets or sets the License Token used to validate the license.
		/// </summary>
		public string LicenseToken
		{
			get
			{
				return _licToken;
			}
			set
			{
				// hold on to original string
				_licToken = value;

				// split license token into pieces delimited by tabs
				string[] parts = new string[0];
                // Parts stays empty for a null, empty or undecodable token, and that counts as
                // unlicensed.
                if (!string.IsNullOrEmpty(value))
                {
                    string licInfo = Decrypt(value);
                    if (licInfo != null)
                    {
                        parts = licInfo.Split('\t');
                    }
                }

				// check if this assembly is licensed for this product
				if (parts.Length >= 4 && parts[0].Length == 2)
				{
					object[] infos = _type.Assembly.GetCustomAttributes(typeof(C1ProductInfoAttribute), true);
					foreach (C1ProductInfoAttribute info in infos)
					{
						if (info.ProductCode == parts[0]) return;
					}
				}

				// license is not valid; nag
				if (!_nagged && (_component.Site == null || !_component.Site.DesignMode))
				{
					_nagged = true;
					object[] attrs = _type.Assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), true);
					foreach (AssemblyTitleAttribute t in attrs)
					{
						string msg = "Evaluation version.\r\nThis dialog will not be shown if you rebuild your application using a licensed version of the product.";
						MessageBox.Show(msg, t.Title);
						// Only the first title attribute is used for the caption.
						return;
					}
				}
			}
		}

		// encrypt/decrypt text
		private static string Encrypt(string plainText)
		{
			using (System.Security.Cryptography.Rijndael rijndael = System.Security.Cryptography.Rijndael.Create())
			{
				// The same bytes serve as both key and IV.
				using (System.Security.Cryptography.ICryptoTransform encryptor = rijndael.CreateEncryptor(GetIV(), GetIV()))
				using (MemoryStream memStream = new MemoryStream())
				using (System.Security.Cryptography.CryptoStream crStream = new System.Security.Cryptography.CryptoStream(memStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
				{
					byte[] buffer = Encoding.UTF8.GetBytes(plainText);
					crStream.Write(buffer, 0, buffer.Length);
					crStream.FlushFinalBlock();
					buffer = memStream.ToArray();
					return Convert.ToBase64String(buffer, 0, buffer.Length);
				}
			}
		}
		private static string Decrypt(string cypher)
		{
			try
			{
				byte[] buffer = Convert.FromBase64String(cypher);
				using (System.Security.Cryptography.Rijndael rijndael = System.Security.Cryptography.Rijndael.Create())
				using (System.Security.Cryptography.ICryptoTransform decryptor = rijndael.CreateDecryptor(GetIV(), GetIV()))
				using (MemoryStream memStream = new MemoryStream(buffer))
				using (System.Security.Cryptography.CryptoStream crStream = new System.Security.Cryptography.CryptoStream(memStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
				using (StreamReader srStream = new StreamReader(crStream))
				{
					return srStream.ReadToEnd();
				}
			}
			catch
			{
				// Any failure here, such as bad Base64, padding or encoding, gives null instead of
				// an exception.
				return null;
			}
		}
		private static byte[] _iv;
		private static byte[] GetIV()
		{
			// Built on first use and cached after that.
			if (_iv == null)
			{
				_iv = Encoding.ASCII.GetBytes("LICENSE-KEY-0000");
			}
			return _iv;
		}
	}

	/// <summary>
	/// Registers a product-specific code and GUID for any given component.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, Inherited = false, AllowMultiple = true)]
	public class C1ProductInfoAttribute : System.Attribute
	{
		private string _productCode;
		private string _productGUID;

		/// <summary>
		/// Initializes a new C1ProductInfoAttribute object.
		/// </summary>
		public C1ProductInfoAttribute(string productCode, string productGUID)
		{
			_productCode = productCode;
			_productGUID = productGUID;
		}

		/// <summary>
		/// Gets the product code reported/assigned by the attribute.
		/// </summary>
		public string ProductCode
		{
			get { return _productCode; }
		}

		/// <summary>
		/// Gets the product GUID reported/assigned by the attribute.
		/// </summary>
		public string ProductGUID
		{
			get { return _productGUID; }
		}
	}
}
