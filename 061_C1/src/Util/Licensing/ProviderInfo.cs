/*
 * Holds licensing details for a component type; the constructor and LicenseToken setter store
 * nothing.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace C1.Util.Licensing
{
	public class ProviderInfo
	{
		public ProviderInfo(Type t, System.ComponentModel.Component c)
		{
		}
		public string LicenseToken
		{
			set{}
		}
	}
}
