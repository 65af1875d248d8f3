/*
 * Attribute for assemblies or classes, allowed several times on one target and not inherited, that
 * holds a product code and product GUID as read-only strings.
 */
using System;
using System.Reflection;
using FennoRa;

namespace C1.Util.Licensing
{
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	class C1ProductInfoAttribute : Attribute
	{
		private string _productCode;
		private string _productGUID;

		/// <summary>
		/// Neither argument is checked, so null or empty values are kept and returned as given.
		/// </summary>
		public C1ProductInfoAttribute(string productCode, string productGUID)
		{
			_productCode = productCode;
			_productGUID = productGUID;
		}

		public string ProductCode
		{
			get { return _productCode; }
		}

		public string ProductGUID
		{
			get { return _productGUID; }
		}
	}
}
