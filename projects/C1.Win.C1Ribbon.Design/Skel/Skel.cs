namespace C1.Util.Localization { internal static class LocalizedStrings { public static string GetString(string s){return s;} }
 internal class DesignResAttribute : System.ComponentModel.DescriptionAttribute { public DesignResAttribute(string k, string d):base(d){} } }
namespace SmartAssembly.Attributes { internal sealed class g : System.Attribute {} }
namespace C1.Util.Design { internal class UITypeEditorControl : System.Windows.Forms.ComboBox { public UITypeEditorControl(System.Drawing.Design.UITypeEditor e, bool b){} public System.Drawing.Design.UITypeEditor Editor{get;set;} public object Value{get;set;} protected virtual string GetValueAsString(){return null;} } }
namespace C1.Util.Design.Glyphs { internal class Dummy{} }
namespace C1.Win.C1Command { internal class Dummy{} }
namespace C1.Win.C1Command.Design { internal class Dummy{} }
namespace C1.Win.C1Ribbon.Design.PropertyPages { internal class Dummy{} }
namespace C1.Win.C1Ribbon.Design.Properties.Design { internal class Resources{ internal static System.Drawing.Image LargeImages, SmallImages; } }
namespace C1.C1Preview.Localization { internal class Dummy{} }
namespace C1.Win.C1Ribbon.Design { internal class TemplateSource{} }
