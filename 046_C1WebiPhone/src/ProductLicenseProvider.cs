using System;
using System.ComponentModel;
using C1.Util.Licensing;

namespace C1.Web.iPhone
{
	/// <summary>
	/// The licence provider of the controls: at design time the key of the installation, at run
	/// time the key saved in the application's licence resources (C1.Util.Licensing checks both).
	/// Without a licence it grants none, and the control renders the evaluation alert.
	/// </summary>
	public class ProductLicenseProvider : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			LicenseInfo info = context != null && context.UsageMode == LicenseUsageMode.Designtime
				? ProviderInfo.ValidateDesigntime(type, instance)
				: ProviderInfo.Validate(type, null);
			return info.IsValid ? new ProductKey(info.License.RuntimeKey) : null;
		}

		private sealed class ProductKey : License
		{
			private readonly string _key;

			public ProductKey(string key)
			{
				_key = key;
			}

			public override string LicenseKey
			{
				get { return _key; }
			}

			public override void Dispose() { }
		}
	}
}
