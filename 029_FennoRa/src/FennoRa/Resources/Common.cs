using System;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Reflection;
using System.Text.RegularExpressions;

namespace FennoRa.Resources
{
    /// <summary>
    /// This class addresses accessing resources for Silverlight versions.
    /// </summary>
    public class Common<R> where R : Common<R>, new()
    {
        private static ResourceManager _resMgrC1;
        private static ResourceManager _resMgrApp;

        //---------------------------------------------------
        /// <summary>
        /// Gets an object that retrieves resource strings for a given culture,
        /// looking first in the application's resources and then in the assembly's own.
        /// </summary>
        public static S ResourceManager
        {
            get
            {
                if (_resMgrC1 == null)
                {
                    //get the Assemblies
                    Assembly myAsm = typeof(R).Assembly;

                    // The simple assembly name, with the version, culture and key parts dropped.
                    string n = myAsm.FullName.Split(',')[0];
                    n = Regex.Replace(n, @"\.\d", ""); // remove version-specific part

                    // note: 'GetExecutingAssembly()' cannot be used in Silverlight
                    string strNamespace = typeof(R).Namespace;
                    // Underscores in the type name turn into dots, so that the name matches the
                    // embedded resource base name.
                    string strRRoot = typeof(R).Name.Replace("_", ".");
                    string strRName = strNamespace + "." + strRRoot;
                    _resMgrC1 = new ResourceManager(strRName, typeof(R).Assembly);

                    // include resources from the application if possible, so users can override C1 strings
                    if (Application.Current != null)
                    {
                        Assembly appAsm = Application.Current.GetType().Assembly;
                        // The application's override resources are looked up under its namespace
                        // plus ".Resources." plus the trimmed assembly name.
                        string appRName = Application.Current.GetType().Namespace + ".Resources." + n;
                        _resMgrApp = new ResourceManager(appRName, appAsm);
                        if (_resMgrApp != null)
                        {
                            try
                            {
                                CultureInfo culture = CultureInfo.CurrentUICulture;
                                // A probe for the current UI culture; when it finds no set or
                                // throws, the application manager is dropped and only the
                                // assembly's own strings are used.
                                var resSet = _resMgrApp.GetResourceSet(culture, true, true);
                                if (resSet == null)
                                {
                                    _resMgrApp = null;
                                }
                            }
                            catch
                            {
                                _resMgrApp = null;
                            }
                        }
                    }
                }
                // The managers are built once per closed generic type and kept in static fields,
                // so every S reads the same managers.
                return new S();
            }
        }

        public struct S
        {
            public string GetString(string name, CultureInfo culture)
            {
                if (_resMgrApp != null)
                {
                    try
                    {
                        // The application's string is tried first. Any exception or a null result
                        // from the application manager falls back to the assembly's string.
                        string s = _resMgrApp.GetString(name, culture);
                        if (s != null)
                        {
                            return s;
                        }
                    }
                    catch
                    {
                    }
                }
                return _resMgrC1.GetString(name, culture);
            }
        }
    }
}
