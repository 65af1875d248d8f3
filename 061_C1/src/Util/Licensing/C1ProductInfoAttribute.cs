using System;

namespace C1.Util.Licensing
{
	/// <summary>
	/// Holds product information for licensing.
	/// </summary>
	public class C1ProductInfoAttribute : Attribute
	{
		/// <summary>
		/// Gets the product code.
		/// </summary>
		public string ProductCode
		{
			// Always null; the product code is not available through this attribute.
			get { return null; }
		}

		/// <summary>
		/// Gets the product GUID.
		/// </summary>
		public string ProductGUID
		{
			// Returns null, never a GUID string.
			get { return null; }
		}
	}
}
