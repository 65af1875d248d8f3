/*
 * Holds the user's saved settings: product view switches, startup version checking, the update log
 * window, the web access timeout, the grid font, suppressed messages, active platform filters and
 * the last product filter. The XML serialization attributes map each setting to an attribute or
 * element, and each DefaultValue attribute matches its field initializer, so a value left at its
 * default is omitted on save and comes back from the initializer on load. Static Load reads the
 * settings file beside the executable into a single shared instance, which Instance returns;
 * Instance is null until Load has run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using LorvoVik;

namespace LorvoVik.Options
{
    [Serializable]
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ProgramOptions : WindowsApplicationOptions
    {
        // Default values:
        //
        internal const bool c_DefViewAllProducts = true;
        internal const bool c_DefShowLegacyProducts = false;
        internal const bool c_DefAutomaticallyCheckAvailableVersionsOnStartup = true;
        internal const bool c_DefShowUpdateLogWindowWhenUpdatingStarts = true;
        /// <summary>
        /// These are constants because attribute arguments must be constant expressions; the same
        /// constant feeds both the DefaultValue attribute and the field initializer.
        /// </summary>
        internal const int c_DefWebAccessTimeout = 120;
        internal const int c_MaxWebAccessTimeout = 600;
        internal const int c_WebAccessTimeoutIncrement = 30;
        internal const string c_DefFontName = "Arial";
        internal const int c_DefFontSize = 9;

        // List of directories to search for installed products:
        //
        private bool _showLegacyProducts;
        /// <summary>
        /// The list has only a getter and always starts non-null, so deserialization adds items to
        /// the existing list. Because XmlElement is on a list, each entry is written as its own
        /// repeated "Directories" element with no wrapping element.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.Xml.Serialization.XmlElement("Directories")]
        public List<string> Directories { get { return _directories; } }
        private List<string> _directories = new List<string>();

        // Whether to view all products:
        //
        [System.ComponentModel.DefaultValue(true)]
        [System.Xml.Serialization.XmlAttribute("ViewAllProducts")]
        public bool ViewAllProducts { get { return _viewAllProducts; } set { _viewAllProducts = value; } }
        /// <summary>
        /// If this initializer and the DefaultValue of true ever differed, a saved value equal to
        /// the attribute default would be left out of the file and reload as the initializer
        /// instead.
        /// </summary>
        private bool _viewAllProducts = true;

        /// <summary>
        /// The backing field is declared near the top of the class and starts at the CLR default of
        /// false, which matches DefaultValue(false).
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        [System.Xml.Serialization.XmlAttribute("ShowLegacyProducts")]
        public bool ShowLegacyProducts { get { return _showLegacyProducts; } set { _showLegacyProducts = value; } }

        [System.Xml.Serialization.XmlAttribute("AutomaticallyCheckAvailableVersionsOnStartup")]
        [System.ComponentModel.DefaultValue(true)]
        public bool AutomaticallyCheckAvailableVersionsOnStartup { get { return _automaticallyCheckAvailableVersionsOnStartup; } set { _automaticallyCheckAvailableVersionsOnStartup = value; } }
        private bool _automaticallyCheckAvailableVersionsOnStartup = true;

        [System.ComponentModel.DefaultValue(true)]
        [System.Xml.Serialization.XmlAttribute("ShowUpdateLogWindowWhenUpdatingStarts")]
        public bool ShowUpdateLogWindowWhenUpdatingStarts { get { return _showUpdateLogWindowWhenUpdatingStarts; } set { _showUpdateLogWindowWhenUpdatingStarts = value; } }
        private bool _showUpdateLogWindowWhenUpdatingStarts = true;

        // How long to wait for web synchronous downloads?
        //
        [System.ComponentModel.DefaultValue(c_DefWebAccessTimeout)]
        [System.Xml.Serialization.XmlAttribute("WebAccessTimeout")]
        public int WebAccessTimeout { get { return _webAccessTimeout; } set { _webAccessTimeout = value; } }
        /// <summary>
        /// The setter takes any int and applies no range check.
        /// </summary>
        private int _webAccessTimeout = c_DefWebAccessTimeout;

        // Grid Font:
        //
        [System.ComponentModel.DefaultValue(c_DefFontName)]
        [System.Xml.Serialization.XmlAttribute("FontName")]
        public string FontName { get { return _fontName; } set { _fontName = value; } }
        /// <summary>
        /// The grid starts in Arial at size 9 when neither attribute is present in the file.
        /// </summary>
        private string _fontName = c_DefFontName;
        [System.Xml.Serialization.XmlAttribute("FontSize")]
        [System.ComponentModel.DefaultValue(c_DefFontSize)]
        public int FontSize { get { return _fontSize; } set { _fontSize = value; } }
        private int _fontSize = c_DefFontSize;

        // List of suppressed messages:
        //
        [System.Xml.Serialization.XmlElement("SuppressMessages")]
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        public List<string> SuppressMessages { get { return _suppressMessages; } }
        private List<string> _suppressMessages = new List<string>();

        /// <summary>
        /// Like Directories, each filter is written as a repeated "ActivePlatformFilters" element,
        /// and the list is filled in place on load.
        /// </summary>
        private List<PlatformFilter> _activePlatformFilters = new List<PlatformFilter>();
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [System.Xml.Serialization.XmlElement("ActivePlatformFilters")]
        public List<PlatformFilter> ActivePlatformFilters { get { return _activePlatformFilters; } }

        /// <summary>
        /// A fresh instance starts with the shared ProductFilterAll instance, while
        /// DefaultValue(null) means only a null filter is treated as a default for saving.
        /// </summary>
        private ProductFilterBase _lastProductFilter = ProductFilterAll.Singleton;
        [System.ComponentModel.DefaultValue(null)]
        [System.Xml.Serialization.XmlElement("ProductFilter")]
        public ProductFilterBase LastProductFilter { get { return _lastProductFilter; } set { _lastProductFilter = value; } }
        
        // Loading:
        //
        public static void Load()
        {
            // String together config file name, and laod it
            var configFileName = Application.ExecutablePath + ".settings";
            // The settings path is the full executable path with ".settings" appended, so it sits
            // beside the executable.
            s_Instance = (ProgramOptions)Options.Load(configFileName, typeof(ProgramOptions));

            // If we still have no valid options instance, create a new one
            if (s_Instance == null)
            {
                // A null result from Options.Load leads to a new instance that keeps every field
                // initializer default.
                s_Instance = new ProgramOptions();
                // The fallback instance still records the settings path it belongs to.
                s_Instance.m_FileName = configFileName;
            }
        }

        // Static singleton accessor:
        //
        public static ProgramOptions Instance { get { return s_Instance; } }
        /// <summary>
        /// This field stays null until Load runs, and each call to Load replaces it.
        /// </summary>
        private static ProgramOptions s_Instance;
    }
}
