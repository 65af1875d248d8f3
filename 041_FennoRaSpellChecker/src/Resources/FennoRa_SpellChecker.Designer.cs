namespace FennoRa.SpellChecker.Resources {
    using System.Globalization;


    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class FennoRa_SpellChecker : global::FennoRa.Resources.Common<FennoRa_SpellChecker> {

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        #region Properties
        public static string add {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("add", resourceCulture);
            }
        }

        public static string cancel {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("cancel", resourceCulture);
            }
        }

        public static string change {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("change", resourceCulture);
            }
        }

        public static string changeAll {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("changeAll", resourceCulture);
            }
        }

        public static string changeTo {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("changeTo", resourceCulture);
            }
        }

        public static string delete {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("delete", resourceCulture);
            }
        }

        public static string ignore {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("ignore", resourceCulture);
            }
        }

        public static string ignoreAll {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("ignoreAll", resourceCulture);
            }
        }

        public static string noSuggestions {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("noSuggestions", resourceCulture);
            }
        }

        public static string notInDictionary {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("notInDictionary", resourceCulture);
            }
        }

        public static string remove {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("remove", resourceCulture);
            }
        }

        public static string repeatedWord {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("repeatedWord", resourceCulture);
            }
        }

        public static string spelling {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("spelling", resourceCulture);
            }
        }

        public static string suggest {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("suggest", resourceCulture);
            }
        }

        public static string suggestions {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("suggestions", resourceCulture);
            }
        }

        public static string title {
            get {
                return global::FennoRa.Resources.Common<FennoRa_SpellChecker>.ResourceManager.GetString("title", resourceCulture);
            }
        }
        #endregion // Properties

        #region Methods
        public FennoRa_SpellChecker() {
        }
        #endregion // Methods
    }
}
