using System;

namespace C1.Util.Licensing
{
    /// <summary>
    /// Indicates product-specific info for a specific assembly.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
    internal class C1ProductInfoAttribute : Attribute
    {
        /// <summary>
        /// Both values are stored exactly as passed; null or empty strings are not rejected here,
        /// so readers of the attribute must handle them.
        /// </summary>
        private string _productCode;
        private string _productGUID;

        public C1ProductInfoAttribute(string productCode, string productGUID)
        {
            _productCode = productCode;
            _productGUID = productGUID;
        }

        /// <summary>
        /// Gets the product code.
        /// </summary>
        public string ProductCode { get { return _productCode; } }

        /// <summary>
        /// Gets the product unique ID.
        /// </summary>
        public string ProductGUID { get { return _productGUID; } }
    }
}
