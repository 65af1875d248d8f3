using System.Reflection;
using System.Windows;

namespace C1.Design
{
    /// <summary>
    /// Represents design-time resources locator.
    /// </summary>
    public class DesignResources
    {
        /// <summary>
        /// Cached after the first successful load and shared by every caller for the life of the
        /// process.
        /// </summary>
        private static ResourceDictionary _resources = null;

        /// <summary>
        /// Gets design-time resources.
        /// </summary>
        /// <param name="assembly">The assembly where resource dictionary is located, null if the assembly of DesignResources class should be used.</param>
        /// <param name="resourcePath">Full resource path, null if ";component/Resources/DesignResources.xaml" should be used.</param>
        public static ResourceDictionary GetResources(Assembly assembly = null, string resourcePath = null)
        {
            // Only the first call's assembly and path take effect; later calls get the cached
            // dictionary whatever arguments they pass.
            if (_resources == null)
            {
                var name = (assembly ?? typeof(DesignResources).Assembly).GetName().Name;
                // For an assembly named A, the default path yields
                // "A;component/Resources/DesignResources.xaml".
                var uri = new System.Uri(name + (resourcePath ?? ";component/Resources/DesignResources.xaml"), System.UriKind.RelativeOrAbsolute);
                try
                {
                    _resources = Application.LoadComponent(uri) as ResourceDictionary;
                }
                catch
                {
                    // Fallback path at the assembly root; a failure here is not caught and reaches
                    // the caller.
                    _resources = Application.LoadComponent(new System.Uri(name + ";component/DesignResources.xaml", System.UriKind.RelativeOrAbsolute)) as ResourceDictionary;
                }
            }
            return _resources;
        }
    }
}
