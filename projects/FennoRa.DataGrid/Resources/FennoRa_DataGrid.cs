/*
 * Each of the grid's strings is a static property that reads its resource entry by key through
 * ResourceManager, in the culture held in one static field. Setting Culture changes the language
 * of every later read. No string is cached, so each read looks the entry up again.
 */
namespace FennoRa.DataGrid.Resources
{
    /// <summary>
    /// The grid's strings (Resources/FennoRa.DataGrid.resx), which its add-ons show too; an
    /// application may translate them in its own resources.
    /// </summary>
    public class FennoRa_DataGrid : global::FennoRa.Resources.Common<FennoRa_DataGrid>
    {
        /// <summary>
        /// Shared by every caller and null until set; with null, ResourceManager.GetString falls
        /// back to the current UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;

        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// The lookup returns null when the entry is missing rather than throwing.
        /// </summary>
        private static string Get(string name)
        {
            return ResourceManager.GetString(name, resourceCulture);
        }

        /// <summary>
        /// Each key is the property's own name, so renaming a property or an entry means renaming
        /// the other to match exactly, as with NumericFilter_GraterOrEquals below.
        /// </summary>
        public static string NumericFilter_None { get { return Get("NumericFilter_None"); } }
        public static string NumericFilter_And { get { return Get("NumericFilter_And"); } }
        public static string NumericFilter_Or { get { return Get("NumericFilter_Or"); } }
        public static string NumericFilter_Equals { get { return Get("NumericFilter_Equals"); } }
        public static string NumericFilter_NotEquals { get { return Get("NumericFilter_NotEquals"); } }
        public static string NumericFilter_Greater { get { return Get("NumericFilter_Greater"); } }
        public static string NumericFilter_GraterOrEquals { get { return Get("NumericFilter_GraterOrEquals"); } }
        public static string NumericFilter_Less { get { return Get("NumericFilter_Less"); } }
        public static string NumericFilter_LessOrEquals { get { return Get("NumericFilter_LessOrEquals"); } }
        public static string TextFilter_Contains { get { return Get("TextFilter_Contains"); } }
        public static string TextFilter_StartsWith { get { return Get("TextFilter_StartsWith"); } }
        public static string TextFilter_EndsWith { get { return Get("TextFilter_EndsWith"); } }
        public static string TextFilter_Equals { get { return Get("TextFilter_Equals"); } }
        public static string TextFilter_NotEquals { get { return Get("TextFilter_NotEquals"); } }
        public static string Filter_Apply { get { return Get("Filter_Apply"); } }
        public static string Filter_Clear { get { return Get("Filter_Clear"); } }
        public static string GroupingPanel_Empty { get { return Get("GroupingPanel_Empty"); } }
    }
}
