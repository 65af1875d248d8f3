/*
 * Design-time designer for controls. On initialization it resolves the component's type through
 * ProviderInfo, adds an About verb, and writes a runtime license key into the control through
 * reflection. Initialize and the About verb both end in UpdateControlLicense, but only the call
 * from Initialize can bring up the reminder about box, and only the first time for each designer
 * instance.
 */
using System;
using System.Reflection;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using C1.Win.C1Chart;
using C1.Util.Licensing;


namespace C1.Util.Design
{
    public class ControlDesigner : System.Windows.Forms.Design.ControlDesigner
    {
        /// <summary>
        /// Set on the first nagging call, so the reminder about box appears at most once per
        /// designer instance.
        /// </summary>
        bool _nagged;
        /// <summary>
        /// Resolved in Initialize and used for the verb caption and the license lookup, so
        /// UpdateControlLicense relies on Initialize having run first.
        /// </summary>
        Type _type;

        public override void Initialize(IComponent component)
        {
            // base
            base.Initialize(component);
            _type = ProviderInfo.GetC1Type(component);

            // add 'about' verb
            this.Verbs.Add(new DesignerVerb("About " + _type.Name + "...", new EventHandler(DoAbout)));

            // update runtime license
            UpdateControlLicense(true);
        }

        [Obfuscation(Exclude = true)]
        void DoAbout(object sender, EventArgs e)
        {
            ProviderInfo.ShowAboutBox(this.Component);
            UpdateControlLicense(false);
        }

        void UpdateControlLicense(bool nag)
        {
            // get runtime license
            LicenseInfo lic = ProviderInfo.ValidateDesigntime(_type, null);
            // A missing or invalid license gives an empty key, which clears the token on the
            // control.
            string key = lic != null && lic.IsValid ? lic.License.RuntimeKey : string.Empty;

            // update control license
            var prop = _type.GetProperty("LicensingInformation");
            if (prop == null)
            {
                throw new Exception("Can't find 'LicensingInformation' property in control.");
            }
            // Reads the LicensingInformation object from the component instance, not from the
            // type.
            var li = prop.GetValue(this.Component, (object[])null);

            // Looks for a string property named LicenseToken on the runtime type of that object.
            prop = li.GetType().GetProperty("LicenseToken", typeof(string));
            if (prop == null)
            {
                throw new Exception("Can't find 'LicenseToken' property in 'LicensingInformation' object.");
            }
            prop.SetValue(li, key, null);

            // nag about license if necessary
            if (nag && !_nagged)
            {
                // The flag is set before the validity check, so even a valid license uses up the
                // one nag.
                _nagged = true;
                if (lic == null || !lic.IsValid)
                {
                    ProviderInfo.ShowAboutBox(this.Component);
                }
            }
        }
    }
}
