namespace C1.Win.C1FlexGrid
{
    using System.ComponentModel;
    using C1.Win.C1FlexGrid.Util.BaseControls;
    using C1.Util.Licensing;

    /// <summary>
    /// Derives from base MaskedTextBox control to provide support for mask input.
    /// </summary>
    public class C1MaskedTextBox : MaskedTextBox
    {
        private C1.Util.Licensing.ProviderInfo _licProvider;
        /// <summary>
        /// Create the Instance of the C1MaskedTextBox.
        /// </summary>
        public C1MaskedTextBox()
        {
            // The provider is bound to this type and this instance when the control is
            // constructed.
            _licProvider = new C1.Util.Licensing.ProviderInfo(typeof(C1MaskedTextBox), this);
        }
        /// <summary> 
        /// License Information for C1MaskedTextbox.
        /// </summary>
        public C1.Util.Licensing.ProviderInfo LicensingInformation
        {
            get { return _licProvider; }
        }
    }
}
