/*
 * Lazily loads a XAML resource dictionary from this assembly and caches it in a static field, so
 * later calls return the same instance without reloading it.
 */
using System;
using System.Reflection;
using System.Windows;


namespace C1.Design
{
    internal class DesignResources
    {
        private static ResourceDictionary _resources;

        public static ResourceDictionary GetResources()
        {
            if (_resources == null)
            {
                string asnName = typeof(DesignResources).Assembly.GetName().Name;
                Uri uri = new Uri(asnName + ";component/Resources/DesignResources.xaml", UriKind.RelativeOrAbsolute);
                // Use fallback when can't access file for some reason (user violation).
                try
                {
                    _resources = (ResourceDictionary)Application.LoadComponent(uri);
                }
                catch
                {
                    // If this second load also throws, the exception propagates and _resources
                    // stays null, so the next call tries both paths again.
                    _resources = (ResourceDictionary)Application.LoadComponent(new Uri(asnName + ";component/DesignResources.xaml", UriKind.RelativeOrAbsolute));
                }
            }
            return _resources;
        }
    }
}
