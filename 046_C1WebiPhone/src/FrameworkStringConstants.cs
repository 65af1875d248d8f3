using System.Collections.Generic;
using System.Web.UI;

namespace C1.Web.iPhone
{
    /// <summary>
    /// Defines constants relative to internal resources that ship with the framework. 
    /// Framework developers should not upgrade these values.
    /// </summary>
    public sealed class FrameworkStringConstants
    {
        /// <summary>
        /// The script reference in GetPSReferences resolves its embedded resource from the assembly
        /// with this name, so the value must match the built assembly.
        /// </summary>
        public const string FRAMEWORK_ASSEMBLY_NAME = "C1.Web.iPhone.4";
        /// <summary>
        /// A string constant defines the embedded resource path used to locate the 
        /// transitions CSS stylesheet.
        /// </summary>
        public const string FRAMEWORK_TRANSITIONS_CSS_RESOURCE_PATH = "C1.Web.iPhone.Resources.Transitions.css";
        /// <summary>
        /// A string constant defines the path used to locate the 
        /// iphone common CSS stylesheet.
        /// </summary>
        public const string FRAMEWORK_CSS_RESOURCE_PATH = "C1.Web.iPhone.Resources.Framework.css";
        /// <summary>
        /// A string constant defines the embedded resource path used to locate the 
        /// iphone CSS stylesheet.
        /// </summary>
        public const string FRAMEWORK_IPHONECSS_RESOURCE_PATH = "C1.Web.iPhone.Resources.IPhoneFramework.css";
        /// <summary>
        /// A string constant defines the embedded resource path used to locate the 
        /// jQuery library.
        /// </summary>
        internal const string JQUERY_SCRIPT_RESOURCE_PATH = "C1.Web.iPhone.Resources.jquery.js";
        /// <summary>
        /// Embedded resource names take the form of the default namespace plus the file path, so
        /// renaming or moving a resource file requires the matching constant to change as well.
        /// </summary>
        internal const string JQUERY_C1IPHONE_SCRIPT_RESOURCE_PATH = "C1.Web.iPhone.Resources.jquery.c1iphone.min.js";
        /// <summary>
        /// A string constant defines the embedded resource path used to locate the 
        /// client script.
        /// </summary>
        public const string FRAMEWORK_SCRIPT_RESOURCE_PATH = "C1.Web.iPhone.Resources.C1.Web.iPhone.Client.js";

        /// <summary>
        /// Only the framework client script is returned. The jQuery and CSS resources are not part
        /// of this list and have to be registered elsewhere.
        /// </summary>
        internal static List<ScriptReference> GetPSReferences()
        {
            List<ScriptReference> list = new List<ScriptReference>();
            ScriptReference script;

            // framework client scipt
            script = new ScriptReference(FRAMEWORK_SCRIPT_RESOURCE_PATH, FRAMEWORK_ASSEMBLY_NAME);
            list.Add(script);

            return list;
        }
    }
}
