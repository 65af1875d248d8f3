/*
 * Works out which CSS files an iPhone-style web control needs and gets them onto the page, either
 * as link elements in the page header at run time or as inline style blocks at design time. The
 * host control must also implement IC1ThemeSupport, which supplies the visual style name, the
 * style folder, whether embedded resources are used, the resource name format and the host's own
 * extra sheets. Embedded styles are turned into web resource URLs, while external ones are built
 * from the style folder, the style name and the control's short type name. All of this depends on
 * finding the control's Page, and the last Page found is kept in a static field shared by every
 * instance.
 */
using System;
using System.IO;
using System.Globalization;
using System.Drawing.Design;
using System.Reflection;
using System.Resources;
using System.Web;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Security.Permissions;

namespace C1.Web.iPhone
{
	/// <summary>
	/// Contains style helper methods.
	/// </summary>
	public class C1ThemeHelper
	{
		#region ** fields

		/// <summary>
		/// The host control; the constructor stores it and then casts it into _c1ThemeSupport, so
		/// both fields refer to the same object.
		/// </summary>
		private WebControl _control;
		private IC1ThemeSupport _c1ThemeSupport;
		/// <summary>
		/// Cache for ApplicationPath; an empty value means it has not been resolved yet.
		/// </summary>
		private string _applicationPath = String.Empty;
        /// <summary>
        /// Static, so it is shared by all helpers in the process; GetPage updates it on every
        /// success and falls back to it when no Page can be found.
        /// </summary>
        private static Page _page;

		#endregion

        #region ** constructors

        /// <summary>
        /// Creates a new instance of the C1ThemeHelper type.
        /// </summary>
        /// <param name="control">The host control.</param>
        public C1ThemeHelper(WebControl control)
        {
            _control = control;
            _c1ThemeSupport = _control as IC1ThemeSupport;
            // A control that lacks IC1ThemeSupport, or a null control, fails here, so after
            // construction both fields are non-null.
            if (_c1ThemeSupport == null)
            {
                throw new ArgumentException("Host control is not a control that has the IThemeSupport interface.");
            }
        }

        #endregion

		#region ** properties
		internal string CssFileName
		{
			get
			{
                // Checks are made in order: BlackBerry mode wins, then the no-WebKit sheet for
                // only the three listed control kinds, and otherwise "styles.css".
                if (Common.IsBlackBerryMode)
                {
                    return "styles_blackberry.css";
                }
                if (!Common.IsWebKitEnabled && 
                    ((_control is C1.Web.iPhone.C1Button.C1Button) || 
                    (_control is C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons) || 
                    (_control is C1.Web.iPhone.C1NavigationList.C1NavigationList)))
                {
                    return "styles_nowebkit.css";
                }
                return "styles.css";
			}
		}

        internal static string GetC1WebiPhoneControlType(Control control)
        {
            // Takes the full type name, keeps the text after the last dot and upper-cases its
            // first letter, e.g. "C1.Web.iPhone.C1Button.C1Button" gives "C1Button".
            string type = Common.GetC1WebiPhoneControlType(control).ToString();
            type = type.Split(new[] { '.' })[type.Split(new[] { '.' }).Length - 1];
            type = type.Substring(0, 1).ToUpper(CultureInfo.InvariantCulture) + type.Substring(1);
            return type;
        }

		internal string UniqueVisualStyleID
		{
			get
			{
				// The style name and the R (embedded resource) or F (file) suffix are part of the
				// ID, e.g. "C1Button.Sample.R", so switching source or style registers a separate
				// header link.
				return string.Format("{0}.{1}.{2}", GetC1WebiPhoneControlType(_control), _c1ThemeSupport.VisualStyle, (UseEmbeddedVisualStyles ? "R" : "F"));
			}
		}

		internal string VisualStyleUrl
		{
			get
			{
				if (UseEmbeddedVisualStyles)
				{
					return GetStyleSheetResourceNamePath(_c1ThemeSupport.VisualStyle, CssFileName);
				}
				else
				{
					// Example: VisualStylePath "~/VisualStyles" and VisualStyle "Sample" give
					// "~/VisualStyles/Sample/"; at run time "~/" becomes "/app/", and then
					// "C1Button/" and "styles.css" are appended.
					return ResolveAbsoluteUrl(EnsureDirectory(_c1ThemeSupport.VisualStylePath)
						+ EnsureDirectory(_c1ThemeSupport.VisualStyle))
						+ EnsureDirectory(GetC1WebiPhoneControlType(_control))
						+ CssFileName;
				}
			}
		}

        /// <summary>
        /// Gets the application's path, taking care of various de-configurations.
        /// </summary>
        public string ApplicationPath
        {
            get
            {
                // An empty cache is retried on each access, so a call made without an HttpContext
                // does not fix the value to empty.
                if (string.IsNullOrEmpty(_applicationPath))
                {
                    if (HttpContext.Current != null)
                    {
                        // Request.ApplicationPath "/app" becomes "/app/", and "/" is kept as it
                        // is, so the result can replace a "~/" prefix directly.
                        _applicationPath = EnsureDirectory(HttpContext.Current.Request.ApplicationPath);
                    }
                    else
                    {
                        _applicationPath = string.Empty;
                    }
                }
                return _applicationPath;
            }
        }

		
		#endregion

        #region ** static methods

        /// <summary>
		/// Gets URL which used to register visual style stylesheet.
		/// </summary>
		/// <param name="iPhoneControlType"></param>
		/// <param name="visualStyleName"></param>
		/// <param name="page"></param>
		/// <returns></returns>
		public static string GetEmbeddedVisualStyleWebResourceUrl(Type iPhoneControlType, string visualStyleName, Page page)
		{
			// Uses only the short type name, e.g.
			// "C1.Web.iPhone.C1Button.VisualStyles.Sample.styles.css", and always the plain
			// styles.css regardless of CssFileName.
			string resourceName = "C1.Web.iPhone." + iPhoneControlType.Name + ".VisualStyles." + visualStyleName + ".styles.css";
			// "&t" is escaped as "&amp;t" so the URL is valid inside an HTML attribute.
			return page.ClientScript.GetWebResourceUrl(iPhoneControlType, resourceName).Replace("&t", "&amp;t");
		}

		public static void RegisterRunTimeStyleSheet(string cssUrl, string cssID, Page page)
		{
			// With no control, the link's LinkRefID becomes cssID, parent-based placement is
			// skipped and no client startup script is emitted.
			RegisterRunTimeStyleSheet(cssUrl, cssID, null, page);
		}

        #endregion

        #region ** protected methods

        /// <summary>
        /// Gets control's assembly.
        /// </summary>
        /// <returns></returns>
        protected virtual Assembly GetControlAssembly()
        {
            // Embedded theme sheets are read from the assembly that holds the control's type; the
            // framework sheets come from GetFrameworkAssembly.
            return System.Reflection.Assembly.GetAssembly(Common.GetC1WebiPhoneControlType(_control));
        }

        /// <summary>
        /// Gets the framework assembly.
        /// </summary>
        /// <returns></returns>
        protected virtual Assembly GetFrameworkAssembly()
        {
            return System.Reflection.Assembly.GetAssembly(typeof(IPhoneElement));
        }

        #endregion

        #region ** private methods

        internal bool UseExternalVisualStyles
        {
            // True for any non-empty style name, whether the style is embedded or on disk.
            get { return _c1ThemeSupport.VisualStyle != ""; }
        }

        internal bool UseEmbeddedVisualStyles
        {
            get { return _c1ThemeSupport.UseEmbeddedVisualStyles; }
        }

        internal string VisualStyleFileRef(string cssFile)
        {
            if (UseEmbeddedVisualStyles)
            {
                // Slashes become dots to match manifest resource naming, e.g. "images/bg.png"
                // becomes "images.bg.png".
                return GetStyleSheetResourceNamePath(_c1ThemeSupport.VisualStyle, cssFile.Replace('/', '.'));
            }
            return ResolveAbsoluteUrl(EnsureDirectory(_c1ThemeSupport.VisualStylePath)
                + EnsureDirectory(_c1ThemeSupport.VisualStyle)) + cssFile;
        }

		#region ** get stylesheet reference

		internal string GetStyleSheetResourceNamePath(string toolTheme, string cssFileName)
		{
		    var resourceNameFormat = _c1ThemeSupport.ResourceNameFormatInternal;
		    // The host's format gets {0} = the control's short type name, {1} = the theme name and
		    // {2} = the file name.
		    string resourceName = string.Format(resourceNameFormat, GetC1WebiPhoneControlType(_control), toolTheme, cssFileName);

		    Page page = GetPage();
			return page.ClientScript.GetWebResourceUrl(Common.GetC1WebiPhoneControlType(_control), resourceName).Replace("&t", "&amp;t");
		}

		private string EvaluateWebResource(Match match)
		{
            return GetPage().ClientScript.GetWebResourceUrl(Common.GetC1WebiPhoneControlType(_control), match.Groups["resourceName"].Value);
		}

        private Page GetPage()
        {
            // Pages are sought on the control itself, then on each ancestor, then in the static
            // cache from an earlier call; only when all three fail does it throw.
            Control control = _control;
            if (control == null)
            {
                control = _c1ThemeSupport as Control;
            }
            if (control == null)
            {
                throw new System.Web.HttpException("(e9324) Can't get Page for null control.");
            }
            if (control.Page != null)
            {
                _page = control.Page;
                return control.Page;
            }
            for (Control c = control.Parent; c != null; c = c.Parent)
            {
                if (c.Page != null)
                {
                    _page = c.Page;
                    return c.Page;
                }

            }
            if (_page != null) return _page;
            throw new System.Web.HttpException("(e9325) Can't get Page for WebControl with id '" + control.ID + "'.");
        }

		#endregion

		#region ** get stylesheets content
		private string GetStyleSheetResourceContent()
		{
            var resourceNameFormat = _c1ThemeSupport.ResourceNameFormatInternal;
            // Builds the same resource name as VisualStyleUrl's embedded branch, but reads the CSS
            // text from the control's assembly instead of producing a URL.
            string resourceName = string.Format(resourceNameFormat, GetC1WebiPhoneControlType(_control), _c1ThemeSupport.VisualStyle, CssFileName);
			return GetResourceCssContent(resourceName, GetControlAssembly());
		}

        /// <summary>
        /// Gets css stream from assembly resources.
        /// </summary>
        public string GetResourceCssContent(string name, Assembly assembly)
        {
            string css = string.Empty;
            try
            {
                // A missing resource gives a null stream, which StreamReader rejects; that and any
                // read error are all rethrown as one HttpException naming the resource.
                using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(name)))
                {
                    css = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                throw new HttpException("Resource " + name + " does not exists in assembly.");
            }
            // Each inline tag such as <%= WebResource("C1.Web.iPhone.Resources.x.png") %> inside
            // the CSS is swapped for the URL from GetWebResourceUrl, so embedded CSS can point to
            // other embedded files.
            return Regex.Replace(css, @"<%\s*=\s*WebResource\(""(?<resourceName>[^""]*)""\)\s*%>", new MatchEvaluator(EvaluateWebResource));
        }
		#endregion

        #region ** register run time styles

        /// <summary>
        /// Resolves virtual path to absolute url path.
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public virtual string ResolveAbsoluteUrl(string url)
        {
            if (!Common.IsDesignMode)
            {
                // At run time only the "~/" prefix is rewritten; other paths pass through
                // unchanged.
                return url.Replace("~/", ApplicationPath);
            }
            // At design time the physical file or folder is returned if it exists; otherwise the
            // control's client URL is used.
            string fullDesignTimeUrl = Common.ResolvePhysicalPath(_control, url);
            if (!Directory.Exists(fullDesignTimeUrl) && !File.Exists(fullDesignTimeUrl))
            {
                return _control.ResolveClientUrl(url);
            }
            return fullDesignTimeUrl;
        }

		/// <summary>
		/// Registers the style sheet for the control after the control has been rendered. 
		/// This method should be executed on AddAttributesToRender(...) method.
		/// </summary>
		public void RegisterRunTimeVisualStyle()
		{
			// IPhone framework css
			string iPhoneFrameworkCssAbsoluteUrl = GetPage().ClientScript.GetWebResourceUrl(typeof(IPhoneElement), "C1.Web.iPhone.Resources.Framework.css").Replace("&t", "&amp;t");
			// Sheets are registered in a fixed order: framework, transitions, the iPhone-family
			// sheet in iPhone mode only, this control's style, then the host's own sheets. Each
			// new link is placed after the last existing C1StyleSheet, so the header keeps the
			// same order.
			RegisterRunTimeStyleSheet(iPhoneFrameworkCssAbsoluteUrl, "c1_iphone_framework_common_css");

			// IPhone transitions css
			string iPhoneTransitionsCssAbsoluteUrl = GetPage().ClientScript.GetWebResourceUrl(typeof(IPhoneElement), "C1.Web.iPhone.Resources.Transitions.css").Replace("&t", "&amp;t");
			RegisterRunTimeStyleSheet(iPhoneTransitionsCssAbsoluteUrl, "c1_iphone_transitions_css");

            if (Common.IsIPhoneMode)
            {
                // IPhone Family css
                string iPhoneFamilyCssAbsoluteUrl = GetPage().ClientScript.GetWebResourceUrl(typeof(IPhoneElement), "C1.Web.iPhone.Resources.IPhoneFramework.css").Replace("&t", "&amp;t");
                RegisterRunTimeStyleSheet(iPhoneFamilyCssAbsoluteUrl, "c1_iphone_framework_common_icss");
            }
			// This control's visual style
			if (UseExternalVisualStyles)
			{
				RegisterRunTimeStyleSheet(VisualStyleUrl, UniqueVisualStyleID);
			}
			// Tool's visual style
			_c1ThemeSupport.RegisterRunTimeStyleSheets();
		}

		/// <summary>
		/// Registers a style sheet reference (in the header of the HTML).
		/// </summary>
		/// <param name="cssUrl"></param>
		public void RegisterRunTimeStyleSheet(string cssUrl, string cssID)
		{
			// Uses _control.Page directly rather than GetPage, so it needs the control to be on a
			// page already.
			RegisterRunTimeStyleSheet(cssUrl, cssID, _control, _control.Page);
		}

		private static void RegisterRunTimeStyleSheet(string cssUrl, string cssID, Control ctl, Page page)
		{
			int pos = 0;
			bool linkFound = false;

			int i = 0;
			// pos ends up just after the last C1StyleSheet seen before any match. For example,
			// [title, sheet a, sheet b, literal] gives pos 3. A sheet whose ID equals cssID stops
			// the scan and nothing is added, so each ID is registered once.
			foreach (Control h in page.Header.Controls)
			{
				if (h.GetType() == typeof(C1StyleSheet))
				{
					pos = i + 1;
					if (h.ID == cssID)
					{
						linkFound = true;
						break;
					}
				}
				i++;
			}

			if (!linkFound)
			{
			    string parentId = "";
				if (ctl != null && ctl.Parent != null)
				{
					parentId = ctl.Parent.ID;
				}
				// When a header sheet's LinkRefID equals the parent control's ID, the new sheet
				// goes in front of it, so the child's styles come before the parent's.
				if (parentId != "")
				{
					int insertPos = 0;
					foreach (Control h in ctl.Page.Header.Controls)
					{
						if (h.GetType() == typeof(C1StyleSheet) && ((C1StyleSheet)h).LinkRefID == parentId)
						{
							pos = insertPos; // better before the parent control
							break;
						}
						insertPos++;
					}
				}

			    C1StyleSheet ss = new C1StyleSheet();
				// Records which control asked for the sheet, so sheets for its child controls can
				// later be placed in front of it.
				ss.LinkRefID = ctl != null ? ctl.ID : cssID;
				ss.Attributes["type"] = "text/css";
				ss.Attributes["rel"] = "stylesheet";
				ss.Attributes["href"] = cssUrl;
				ss.ID = cssID;
				page.Header.Controls.AddAt(pos, ss);

				if (ctl != null)
				{
					string clientCode = String.Format("C1.Web.iPhone.C1ThemeHelper.registerRunTimeStyleSheet('{0}', '{1}');", cssUrl, cssID);

                    // The script key is cssID, so the same client-side registration with this URL
                    // and ID is emitted at most once per control type and key.
                    ScriptManagerHelper.RegisterStartupScript(ctl, ctl.GetType(), cssID, clientCode, true);
				}
			}
		}
		#endregion

		#region ** render design time styles
		/// <summary>
		/// Writes the tool's theme definition to the writer using the style tag.
		/// </summary>
        public void RenderDesignTimeVisualStyle(HtmlTextWriter writer)
		{
			// Does nothing outside design mode, where RegisterRunTimeVisualStyle is used instead.
			if (!Common.IsDesignMode)
				return;

			// IPhone framework css
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/css");
			writer.RenderBeginTag(HtmlTextWriterTag.Style);
			// The framework sheet is always inlined from the framework assembly; this branch has
			// no external-file option.
			string cssContent = GetResourceCssContent("C1.Web.iPhone.Resources.Framework.css", GetFrameworkAssembly());
			writer.Write(cssContent);
			writer.RenderEndTag();
			writer.WriteLine();

			// Control's theme
			if (UseExternalVisualStyles)
			{
				bool useResource = UseEmbeddedVisualStyles;
				string cssRef = "";
				if (useResource)
				{
					var resourceNameFormat = _c1ThemeSupport.ResourceNameFormatInternal;
					// For embedded styles the raw resource name is passed, not a URL, because
					// RenderDesignTimeStyleSheet reads its contents from the assembly.
					cssRef = string.Format(resourceNameFormat, GetC1WebiPhoneControlType(_control), _c1ThemeSupport.VisualStyle, CssFileName);
				}
				else
				{
					cssRef = this.VisualStyleUrl;
				}
				RenderDesignTimeStyleSheet(writer, cssRef, useResource);
			}

			// Tool's ThemeDefinition
            _c1ThemeSupport.RenderDesignTimeStyleSheets(writer);
		}

		/// <summary>
		/// Writes the stylesheet with the specified reference to the writer using the style tag. 
		/// </summary>
		/// <param name="resource">Set to true if the css file is an embedded resource (using 
		/// in-line statements for resolving paths), false if the css file is on the server.</param>
		public void RenderDesignTimeStyleSheet(HtmlTextWriter writer, string cssRef, bool resource)
		{
		    writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/css");
			writer.RenderBeginTag(HtmlTextWriterTag.Style);
			if (resource)
			{
				// Inlines the resource text after WebResource tags are expanded; the other branch
				// only emits an @import of the URL.
				string cssContent = GetResourceCssContent(cssRef, GetControlAssembly());
				writer.Write(cssContent);
			}
			else
			{
				writer.Write("@import url('" + cssRef + "');");
			}
			writer.RenderEndTag();
		}


		/// <summary>
		/// Writes the stylesheet definition to the writer using the style tag.
		/// </summary>
		public void RenderDesignTimeStyleSheet(HtmlTextWriter writer, string css)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Type, "text/css");
			writer.RenderBeginTag(HtmlTextWriterTag.Style);
			writer.Write(css);
			writer.RenderEndTag();
		}
		#endregion

        internal static string EnsureDirectory(string dir)
        {
            string dirSeparator;
            // The separator already present in the path is reused: a path containing
            // DirectorySeparatorChar gets that character, and any other path gets
            // AltDirectorySeparatorChar. On Windows "C:\x" becomes "C:\x\" and "Sample" becomes
            // "Sample/".
            if (dir.IndexOf(Path.DirectorySeparatorChar) >= 0)
            {
                dirSeparator = Path.DirectorySeparatorChar.ToString();
            }
            else
            {
                dirSeparator = Path.AltDirectorySeparatorChar.ToString();
            }

            if (!dir.EndsWith(dirSeparator))
            {
                dir = dir + dirSeparator;
            }
            return dir;
        }

        #endregion
    }
}
