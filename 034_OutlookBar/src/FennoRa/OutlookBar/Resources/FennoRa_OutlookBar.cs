using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using FennoRa.Resources;

namespace FennoRa.OutlookBar.Resources
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[DebuggerNonUserCode]
	public class FennoRa_OutlookBar : Common<FennoRa_OutlookBar>
	{
		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public static CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		public static string AddRemoveButtonsContent
		{
			get { return ResourceManager.GetString("AddRemoveButtonsContent", resourceCulture); }
		}

		public static string DefaultCollapsedContent
		{
			get { return ResourceManager.GetString("DefaultCollapsedContent", resourceCulture); }
		}

		public static string ShowFewerButtonsContent
		{
			get { return ResourceManager.GetString("ShowFewerButtonsContent", resourceCulture); }
		}

		public static string ShowMoreButtonsContent
		{
			get { return ResourceManager.GetString("ShowMoreButtonsContent", resourceCulture); }
		}
	}
}
