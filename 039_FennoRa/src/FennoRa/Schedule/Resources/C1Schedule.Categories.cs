namespace FennoRa.Schedule.Resources {
    /// <summary>
    ///   Represents a strongly typed resource class for the application.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    public class C1_Schedule_Categories {
        
        /// <summary>
        /// One manager is shared by every property in this class. It is replaced whenever the UI
        /// culture changes.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Stays null until Culture is set. A null culture makes GetString use the current UI
        /// culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// Compared by reference, so a new CultureInfo instance for the same culture name still
        /// forces a reload.
        /// </summary>
        private static global::System.Globalization.CultureInfo lastUsedCulture;
        
        /// <summary>
        /// All members are static, so an instance exposes nothing extra.
        /// </summary>
        public C1_Schedule_Categories() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Reloads on first use and after any change of CurrentUICulture, so strings follow
                // the culture at lookup time rather than at startup.
                if (object.ReferenceEquals(resourceMan, null) || (object)lastUsedCulture != System.Globalization.CultureInfo.CurrentUICulture) {
                    System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    // A manager supplied by the C1 localizer takes precedence over the resources
                    // embedded in this assembly.
                    System.Resources.ResourceManager temp = C1.Util.Localization.C1Localizer.GetLocalizedResourceManager(assembly, "C1.Schedule.Categories");
                    if (temp == null) {
                        // The fallback base name is the resource namespace followed by the
                        // resource file name. It must match the embedded resource name, or lookups
                        // find nothing.
                        temp = new global::System.Resources.ResourceManager("FennoRa.Schedule.Resources.C1.Schedule.Categories", typeof(C1_Schedule_Categories).Assembly);
                    }
                    resourceMan = temp;
                    // Recorded only after resourceMan is assigned, so an exception above leaves
                    // the next call to try again.
                    lastUsedCulture = System.Globalization.CultureInfo.CurrentUICulture;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // Setting this does not reload the manager. It only changes the culture passed to each
            // GetString call.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Business.
        /// </summary>
        public static string Business {
            get {
                // Each key must match the resource entry name exactly. An unknown key makes
                // GetString return null rather than throw.
                return ResourceManager.GetString("Business", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Competition.
        /// </summary>
        public static string Competition {
            get {
                return ResourceManager.GetString("Competition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Favorites.
        /// </summary>
        public static string Favorites {
            get {
                return ResourceManager.GetString("Favorites", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gifts.
        /// </summary>
        public static string Gifts {
            get {
                return ResourceManager.GetString("Gifts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Goals.
        /// </summary>
        public static string Goals {
            get {
                return ResourceManager.GetString("Goals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Holiday.
        /// </summary>
        public static string Holiday {
            get {
                return ResourceManager.GetString("Holiday", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Holiday Cards.
        /// </summary>
        public static string HolidayCards {
            get {
                return ResourceManager.GetString("HolidayCards", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hot Contacts.
        /// </summary>
        public static string HotContacts {
            get {
                return ResourceManager.GetString("HotContacts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ideas.
        /// </summary>
        public static string Ideas {
            get {
                return ResourceManager.GetString("Ideas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to International.
        /// </summary>
        public static string International {
            get {
                return ResourceManager.GetString("International", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Key Customer.
        /// </summary>
        public static string KeyCustomer {
            get {
                return ResourceManager.GetString("KeyCustomer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Miscellaneous.
        /// </summary>
        public static string Miscellanneous {
            get {
                // The key is spelled exactly as the property is, and must stay that way to match
                // the resource entry.
                return ResourceManager.GetString("Miscellanneous", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Personal.
        /// </summary>
        public static string Personal {
            get {
                return ResourceManager.GetString("Personal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Phone Calls.
        /// </summary>
        public static string PhoneCalls {
            get {
                return ResourceManager.GetString("PhoneCalls", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Status.
        /// </summary>
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Strategies.
        /// </summary>
        public static string Strategies {
            get {
                return ResourceManager.GetString("Strategies", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Suppliers.
        /// </summary>
        public static string Suppliers {
            get {
                return ResourceManager.GetString("Suppliers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        public static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V.I.P.
        /// </summary>
        public static string VIP {
            get {
                return ResourceManager.GetString("VIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Waiting.
        /// </summary>
        public static string Waiting {
            get {
                return ResourceManager.GetString("Waiting", resourceCulture);
            }
        }
    }
}
