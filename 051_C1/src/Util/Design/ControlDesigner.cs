/*
 * Adds an About verb to the control's designer and, at design time, validates the control type's
 * design-time license, writing the resulting runtime key into the control's
 * LicensingInformation.LicenseToken through reflection. Initialize resolves the type, adds the
 * verb and runs the update with nagging on. The verb's handler shows the about box and reruns the
 * update with nagging off.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Security.Policy;
using Microsoft.Win32;
using C1.Util.Licensing;

namespace C1.Util.Design
{
    public class ControlDesigner : System.Windows.Forms.Design.ControlDesigner
    {
        /// <summary>
        /// Set by the first nagging update, so the about box opens on its own at most once per
        /// designer instance.
        /// </summary>
        private bool _nagged;
        private System.Type _type;

        public override void Initialize(IComponent component)
        {
            base.Initialize(component);

            _type = ProviderInfo.GetC1Type(component);
            Verbs.Add(new DesignerVerb("About " + _type.Name + "...", DoAbout));

            // since the LicenseToken isn't supposed to show in the PropertyGrid
            // (because published components shouldn't have it at all)
            // we assign it at design time.
            UpdateControlLicense(true);
        }

        /// <summary>
        /// Runs the update after the about box closes, passing false so it cannot open the box a
        /// second time.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)]
        private void DoAbout(object sender, EventArgs e)
        {
            ProviderInfo.ShowAboutBox(Component);
            UpdateControlLicense(false);
        }

        /// <summary>
        /// A null or invalid license gives an empty key, and the token is still written, so any
        /// earlier key is cleared.
        /// </summary>
        private void UpdateControlLicense(bool nag)
        {
            // validate the design-time license
            var lic = ProviderInfo.ValidateDesigntime(_type, null);

            // set the runtime key (if any)
            var key = (lic != null && lic.IsValid) ? lic.License.RuntimeKey : string.Empty;
            var licInfo = _type.GetProperty("LicensingInformation");
            if (licInfo == null)
            {
                throw new Exception("Can't find 'LicensingInformation' property in control.");
            }
            object lic2 = licInfo.GetValue(Component, null);
            // The token is looked up on the runtime type of the LicensingInformation value and
            // must be a string property; if that value is null, GetType throws.
            licInfo = lic2.GetType().GetProperty("LicenseToken", typeof(string));
            if (licInfo == null)
            {
                throw new Exception("Can't find 'LicenseToken' property in 'LicensingInformation' object.");
            }
            licInfo.SetValue(lic2, key, null);

            // nag the user if the component is not licensed
            if (nag && !_nagged)
            {
                _nagged = true;
                // A valid license only marks the nag as done; the box opens only for a null or
                // invalid result.
                if (lic == null || !lic.IsValid)
                {
                    ProviderInfo.ShowAboutBox(Component);
                }
            }
        }
    }
}
