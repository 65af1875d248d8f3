/*
 * Checks that license validation of a type in this assembly fails with no key in the registry, and
 * still fails at design time once a value is written under the assembly's product code. The
 * registry tree is removed afterwards.
 */
using System;
using C1.Util.Licensing;
using Microsoft.Win32;
using Xunit;

[assembly: C1ProductInfo("TP", "{7A2C0F7E-0C41-4F1B-9D57-1F8B7B0C2A11}")]

namespace C1.Tests
{
    public class LicensedThing { }

    public class LicensingTests
    {
        [Fact]
        public void NoLicenceIsFoundWithoutAKeyOrWithAForeignKey()
        {
            Assert.False(ProviderInfo.Validate(typeof(LicensedThing), null).IsValid);
            Assert.Null(ProviderInfo.Validate(typeof(LicensedThing), null).License);

            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\VelteNor\Licenses"))
            {
                // The value name is the product code given in the assembly attribute above.
                key.SetValue("TP", Convert.ToBase64String(new byte[32]));
            }
            try
            {
                Assert.False(ProviderInfo.ValidateDesigntime(typeof(LicensedThing), null).IsValid);
            }
            finally
            {
                // Runs in finally, so the written tree is removed even when the assert fails.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\VelteNor");
            }
        }
    }
}
