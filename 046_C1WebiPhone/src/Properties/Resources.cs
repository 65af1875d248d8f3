/*
 * Exposes bitmaps stored in the assembly's resources as typed static properties, all read through
 * one lazily created ResourceManager. Each getter asks that manager for a fixed key, passing the
 * culture held in Culture, and casts the result to Bitmap. Culture is shared by every getter, so
 * setting it changes which localized resource set later lookups try first. The manager is built on
 * the first access to ResourceManager, so callers do not need to call anything in a set order.
 */
namespace C1.Web.iPhone.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {
        
        /// <summary>
        /// Cached manager for the whole class; stays null until the ResourceManager getter first
        /// runs, then is reused by every bitmap lookup.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        /// <summary>
        /// Culture passed to every GetObject call; while it is null, ResourceManager falls back to
        /// the current thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// All members are static, so an instance carries no state; the constructor body is empty.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // Lazy creation without a lock: two threads arriving together may each build a
                // manager, and the later assignment replaces the earlier one. Both managers point
                // at the same base name and assembly.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the manifest name of the embedded .resources file.
                    // If the namespace or resource file is renamed without updating this string,
                    // lookups throw MissingManifestResourceException instead of returning images.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("C1.Web.iPhone.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                // Later calls skip construction and return the cached manager.
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        /// <summary>
        /// Every bitmap property below follows the same pattern: fetch by a fixed key with
        /// resourceCulture, then cast.
        /// </summary>
        internal static global::System.Drawing.Bitmap AddItemIco {
            get {
                // The key must match the resource entry name exactly, because the manager's
                // IgnoreCase is left at its default of false. A key that is not found makes
                // GetObject return null.
                object obj = ResourceManager.GetObject("AddItemIco", resourceCulture);
                // A null from GetObject passes through the cast, so a missing entry reaches the
                // caller as null rather than an exception. An entry stored as some other type
                // throws InvalidCastException here.
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap ArrowDownIco {
            get {
                // Resolution walks from resourceCulture toward the neutral resources. For example,
                // with Culture set to fr-FR, the lookup tries fr-FR, then fr, then the neutral
                // set, and returns the first match.
                object obj = ResourceManager.GetObject("ArrowDownIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap ArrowLeftIco {
            get {
                object obj = ResourceManager.GetObject("ArrowLeftIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap ArrowRightIco {
            get {
                object obj = ResourceManager.GetObject("ArrowRightIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap ArrowUpIco {
            get {
                object obj = ResourceManager.GetObject("ArrowUpIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap CopyIco {
            get {
                // Like the other getters, this one has no cache of its own; each read goes back
                // through GetObject.
                object obj = ResourceManager.GetObject("CopyIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap CutIco {
            get {
                object obj = ResourceManager.GetObject("CutIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap DefaultItemIco {
            get {
                object obj = ResourceManager.GetObject("DefaultItemIco", resourceCulture);
                // Callers that need a guaranteed image should check for null here, because a
                // renamed entry in the resource file shows up only at run time.
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap DeleteIco {
            get {
                object obj = ResourceManager.GetObject("DeleteIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap ExitIco {
            get {
                object obj = ResourceManager.GetObject("ExitIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap GroupIco {
            get {
                object obj = ResourceManager.GetObject("GroupIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap HeaderIco {
            get {
                object obj = ResourceManager.GetObject("HeaderIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap InputItemIco {
            get {
                // The key string is matched against the resource file, not against the property
                // name, so renaming the property alone keeps the lookup working.
                object obj = ResourceManager.GetObject("InputItemIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap InsertItemIco {
            get {
                object obj = ResourceManager.GetObject("InsertItemIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap LinkItemIco {
            get {
                object obj = ResourceManager.GetObject("LinkItemIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap OptionItemIco {
            get {
                object obj = ResourceManager.GetObject("OptionItemIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap OptionItemsIco {
            get {
                // This key differs from OptionItemIco only by its trailing s. Each property names
                // a separate resource entry, and one entry is never substituted for the other.
                object obj = ResourceManager.GetObject("OptionItemsIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap PasteIco {
            get {
                object obj = ResourceManager.GetObject("PasteIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap PickerIco {
            get {
                object obj = ResourceManager.GetObject("PickerIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap PickerItemIco {
            get {
                object obj = ResourceManager.GetObject("PickerItemIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap RenameIco {
            get {
                object obj = ResourceManager.GetObject("RenameIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap RootItemIco {
            get {
                // Reads the shared resourceCulture field directly, so a Culture change made on one
                // thread is seen by lookups on others.
                object obj = ResourceManager.GetObject("RootItemIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap SeparatorIco {
            get {
                object obj = ResourceManager.GetObject("SeparatorIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap SwitchButtonIco {
            get {
                object obj = ResourceManager.GetObject("SwitchButtonIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap TextItemIco {
            get {
                object obj = ResourceManager.GetObject("TextItemIco", resourceCulture);
                // When no culture-specific set holds this key, the neutral resources embedded in
                // the main assembly supply it.
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap ToLinkItemIco {
            get {
                object obj = ResourceManager.GetObject("ToLinkItemIco", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap XmlLoadIco {
            get {
                object obj = ResourceManager.GetObject("XmlLoadIco", resourceCulture);
                // XmlLoadIco and XmlSaveIco below read two distinct keys; swapping the strings
                // would swap the images without any error.
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap XmlSaveIco {
            get {
                object obj = ResourceManager.GetObject("XmlSaveIco", resourceCulture);
                // The final getter keeps the same null and cast behaviour described for
                // AddItemIco.
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
