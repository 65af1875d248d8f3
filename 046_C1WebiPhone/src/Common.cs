using System;
using System.Drawing.Design;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Web.UI.HtmlControls;
using System.Web;

namespace C1.Web.iPhone
{
	/// <summary>
	/// Provides the means to access the ScriptManager runtime object on an as-needed basis. This allows 
	/// application assemblies to be referenced into a project without the ScriptManager being present.
	/// </summary>
	public static class ScriptManagerHelper
	{
		private static readonly object _lockObject = new object();

		private static bool _initialized;
		private static MethodInfo _registerClientScriptResourceMethod;
		private static MethodInfo _registerClientScriptBlockMethod;
		private static MethodInfo _registerStartupScriptMethod;
		private static MethodInfo _registerHiddenFieldMethod;
		private static MethodInfo _registerClientScriptIncludeMethod;
		private static MethodInfo _currentScriptManagerMethod;
		private static PropertyInfo _isInAsyncPostbackProperty;

		private static void Initialize()
		{
			// Double-checked initialization: the unlocked test keeps later calls cheap, and the
			// second test under the lock stops two first requests from both scanning the loaded
			// assemblies. _initialized is set last, so a thread that sees it true finds every
			// reflected member already assigned.
			if (!_initialized)
			{
				lock (_lockObject)
				{
					if (!_initialized)
					{
						AppDomain currentDomain = AppDomain.CurrentDomain;
						Assembly[] loadedAssemblies = currentDomain.GetAssemblies();
						Assembly webExtensionsAssembly = null;
						string msNamespace = "System";
						// Only assemblies already loaded into the AppDomain are examined; nothing
						// is loaded here. The first match in load order wins, and the
						// Microsoft-prefixed assembly switches the namespace used to build the
						// ScriptManager type name.
						foreach (Assembly assembly in loadedAssemblies)
						{
							// prefer the official asp.net 4.0 namespace
							if (assembly.FullName.StartsWith("System.Web.Extensions,"))
							{
								webExtensionsAssembly = assembly;
								break;
							}
							if (assembly.FullName.StartsWith("Microsoft.Web.Extensions,"))
							{
								msNamespace = "Microsoft";
								webExtensionsAssembly = assembly;
								break;
							}
						}
						
						Type scriptManagerType = null;
						if (webExtensionsAssembly != null)
						{
							// Passing the assembly's full name pins the lookup to the exact loaded
							// version; throwOnError is false, so a missing type leaves every
							// reflected member null and all helpers fall back to
							// Page.ClientScript.
							scriptManagerType = Type.GetType(msNamespace + ".Web.UI.ScriptManager, " + webExtensionsAssembly.FullName, false);
						}
						if (scriptManagerType != null)
						{
							_registerClientScriptResourceMethod = scriptManagerType.GetMethod("RegisterClientScriptResource",
								 new Type[] { typeof(Control), typeof(Type), typeof(string) });
							_registerStartupScriptMethod = scriptManagerType.GetMethod("RegisterStartupScript",
								 new Type[] { typeof(Control), typeof(Type), typeof(string), typeof(string), typeof(bool) });
							_registerClientScriptBlockMethod = scriptManagerType.GetMethod("RegisterClientScriptBlock",
								 new Type[] { typeof(Control), typeof(Type), typeof(string), typeof(string), typeof(bool) });
							_registerHiddenFieldMethod = scriptManagerType.GetMethod("RegisterHiddenField",
								 new Type[] { typeof(Control), typeof(string), typeof(string) });
							_registerClientScriptIncludeMethod = scriptManagerType.GetMethod("RegisterClientScriptInclude",
								new Type[] { typeof(Control), typeof(Type), typeof(string), typeof(string) });
							_currentScriptManagerMethod = scriptManagerType.GetMethod("GetCurrent", new Type[] { typeof(Page) });
							_isInAsyncPostbackProperty = scriptManagerType.GetProperty("IsInAsyncPostBack");
						}
						// Set even when no script manager was found, so the assembly scan runs at
						// most once per AppDomain and is never retried if the extensions assembly
						// loads later.
						_initialized = true;
					}
				}
			}
		}

		/// <summary>
		/// Returns false whenever no ScriptManager type is available or the page has no
		/// ScriptManager instance, so callers treat such pages as full postbacks. control must be
		/// attached to a Page.
		/// </summary>
		public static Boolean IsInAsyncPostback(Control control)
		{
			Initialize();
			if (_currentScriptManagerMethod != null && _isInAsyncPostbackProperty != null)
			{
				// GetCurrent is static, hence the null target; it returns null when the page
				// carries no ScriptManager.
				object scriptManager = _currentScriptManagerMethod.Invoke(null, new object[] { control.Page });
				if (scriptManager != null)
				{
					return (bool)_isInAsyncPostbackProperty.GetValue(scriptManager, null);
				}
			}
			return false;
		}

		/// <summary>
		/// Each Register helper routes through the ScriptManager when one is reachable, because
		/// scripts registered only through Page.ClientScript are not sent back during an
		/// asynchronous postback.
		/// </summary>
		public static void RegisterClientScriptResource(Control control, Type type, string resourceName)
		{
			Initialize();
			if (_registerClientScriptResourceMethod != null)
			{
				_registerClientScriptResourceMethod.Invoke(null, new object[] { control, type, resourceName });
			}
			else
			{
				control.Page.ClientScript.RegisterClientScriptResource(type, resourceName);
			}
		}

		/// <summary>
		/// Defaults addScriptTags to false, so the caller's script must already contain its own
		/// script element.
		/// </summary>
		public static void RegisterClientScriptBlock(Control control, Type type, string key, string script)
		{
			Initialize();
			RegisterClientScriptBlock(control, type, key, script, false);
		}

		public static void RegisterClientScriptBlock(Control control, Type type, string key, string script, bool addScriptTags)
		{
			Initialize();
			// The fallback to Page.ClientScript is taken only when the script manager type was not
			// found, so partial-rendering pages and classic pages both receive the block through
			// one call.
			if (_registerClientScriptResourceMethod != null)
			{
				_registerClientScriptBlockMethod.Invoke(null, new object[] { control, type, key, script, addScriptTags });
			}
			else
			{
				control.Page.ClientScript.RegisterClientScriptBlock(type, key, script, addScriptTags);
			}
		}

		/// <summary>
		/// Defaults addScriptTags to false; the script text must include its own script element.
		/// </summary>
		public static void RegisterStartupScript(Control control, Type type, string key, string script)
		{
			Initialize();
			RegisterStartupScript(control, type, key, script, false);
		}

		public static void RegisterStartupScript(Control control, Type type, string key, string script, bool addScriptTags)
		{
			Initialize();
			// As with script blocks, the reflected script manager path is used whenever the script
			// manager type was located during initialization; otherwise the page's
			// ClientScriptManager registers the startup script.
			if (_registerClientScriptResourceMethod != null)
			{
				_registerStartupScriptMethod.Invoke(null, new object[] { control, type, key, script, addScriptTags });
			}
			else
			{
				control.Page.ClientScript.RegisterStartupScript(type, key, script, addScriptTags);
			}
		}

		public static void RegisterHiddenField(Control control, string hiddenFieldName, string hiddenFieldInitialValue)
		{
			Initialize();
			if (_registerHiddenFieldMethod != null)
			{
				_registerHiddenFieldMethod.Invoke(null, new object[] { control, hiddenFieldName, hiddenFieldInitialValue });
			}
			else
			{
				control.Page.ClientScript.RegisterHiddenField(hiddenFieldName, hiddenFieldInitialValue);
			}
		}

		public static void RegisterClientScriptInclude(Control control, Type type, string key, string url)
		{
			Initialize();
			if (_registerClientScriptIncludeMethod != null)
			{
				_registerClientScriptIncludeMethod.Invoke(null, new object[] { control, type, key, url });
			}
			else
			{
				control.Page.ClientScript.RegisterClientScriptInclude(type, key, url);
			}
		}
	}

	public class Common
	{
		/// <summary>
		/// Resolution order: a pixel Unit wins; otherwise the "Width" style entry, then "width".
		/// Non-pixel units, a style without "px", or an unparsable number all leave defaultValue.
		/// Example: Unit.Percentage(50) with style width "120PX" yields 120.
		/// </summary>
		public static Int32 FindPixelWidthValue(Unit widthValue, CssStyleCollection style, int defaultValue)
		{
			int iReturnValue = defaultValue;

			if (!widthValue.IsEmpty && widthValue.Type == UnitType.Pixel)
			{
				// The cast truncates a fractional pixel value, e.g. 99.7px becomes 99.
				iReturnValue = (int)widthValue.Value;
			}
			else if (style["Width"] != null)
			{
				string styleValue = style["Width"];
				styleValue = styleValue.ToLower();
				// Any occurrence of "px" is removed, not just a trailing one, so "12px" parses to
				// 12 while "12.5px" fails Int32.Parse and keeps the default.
				if (styleValue.IndexOf("px") != -1)
				{
					styleValue = styleValue.Replace("px", "");
					try
					{
						iReturnValue = Int32.Parse(styleValue);
					}
					catch (Exception)
					{
						// failure above
					}
				}
			}
			else if (style["width"] != null)
			{
				string styleValue = style["width"];
				styleValue = styleValue.ToLower();
				if (styleValue.IndexOf("px") != -1)
				{
					styleValue = styleValue.Replace("px", "");
					try
					{
						iReturnValue = Int32.Parse(styleValue);
					}
					catch (Exception)
					{
						// failure above
					}
				}
			}
			return iReturnValue;
		}


		/// <summary>
		/// Same rules as FindPixelWidthValue, applied to Height; e.g. an empty Unit and style
		/// height "44px" yields 44.
		/// </summary>
		public static Int32 FindPixelHeightValue(Unit heightValue, CssStyleCollection style, int defaultValue)
		{
			int iReturnValue = defaultValue;

			if (!heightValue.IsEmpty && heightValue.Type == UnitType.Pixel)
			{
				iReturnValue = (int)heightValue.Value;
			}
			else if (style["Height"] != null)
			{
				string styleValue = style["Height"];
				styleValue = styleValue.ToLower();
				if (styleValue.IndexOf("px") != -1)
				{
					styleValue = styleValue.Replace("px", "");
					try
					{
						iReturnValue = Int32.Parse(styleValue);
					}
					catch (Exception)
					{
						// failure above
					}
				}
			}
			else if (style["height"] != null)
			{
				string styleValue = style["height"];
				styleValue = styleValue.ToLower();
				if (styleValue.IndexOf("px") != -1)
				{
					styleValue = styleValue.Replace("px", "");
					try
					{
						iReturnValue = Int32.Parse(styleValue);
					}
					catch (Exception)
					{
						// failure above
					}
				}
			}

			return iReturnValue;
		}


		/// <summary>
		/// Only design-time hosts assign Site, so this returns null at run time; the walk stops at
		/// the first ancestor that has one.
		/// </summary>
		public static ISite GetSite(Control webControl)
		{
			if (webControl.Site != null)
			{
				return webControl.Site;
			}

			// else check up the parent chain
			for (Control ctrl = webControl.Parent; ctrl != null; ctrl = ctrl.Parent)
			{
				if (ctrl.Site != null)
				{
					return ctrl.Site;
				}
			}		
			return null;
		}


		/// <summary>
		/// Design-time only: with no site the url is returned unchanged. When the project item is
		/// known, its physical path is returned with a trailing separator; otherwise "~/" is
		/// replaced by the project root's physical path.
		/// </summary>
		public static string ResolvePhysicalPath(Control control, string url)
		{
			ISite site = GetSite(control);

			// Return the url unchanged if we could not retrieve the site (site exists at design-time only)
			if (site == null)
			{
				return url;
			}

			// get IWebApplication from site
			IWebApplication webAppService = (IWebApplication)site.GetService(typeof(IWebApplication));
			IProjectItem item = webAppService.GetProjectItemFromUrl(url);

			// IWebApplication was unable to give us the current project item for this url,
			// try to resolve the physical path all by ourself
			if (item == null)
			{
				// Only the "~/" marker is rewritten; a url without it is returned as given.
				return url.Replace("~/", webAppService.RootProjectItem.PhysicalPath);
			}

			string physicalPath = item.PhysicalPath;
			if (!physicalPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				physicalPath += Path.DirectorySeparatorChar;
			}

			return physicalPath;
		}

		public static bool IsDesignMode
		{
			get
			{
				// No HttpContext is taken to mean the control is being rendered by a designer
				// rather than a request.
				return HttpContext.Current == null ? true : false;
			}
		}

        /// <summary>
        /// All user-agent tests compare against the lowercased string, so the literal fragments
        /// here must stay lowercase. "mobile safari" also matches many Android browsers.
        /// </summary>
        public static bool IsIPhoneMode
        {
            get
            {
                if (!IsDesignMode)
                {
                    string userAgentString = GetUserAgentString(true);
                    bool bReturn = (
                        userAgentString.Contains("iphone;") ||
                        userAgentString.Contains("ipod;") ||
                        userAgentString.Contains("ipad;") ||
                        userAgentString.Contains("iphone simulator;") || 
						userAgentString.Contains("mobile safari"));
                    return bReturn;
                }
                return false;
            }           
        }


		/// <summary>
		/// added support for Android devices.
		/// </summary>
		public static bool IsAndroid
		{
			get
			{
				// Unlike IsIPhoneMode this does not check design mode first; at design time the
				// agent string is "design" and the test is false.
				string userAgentString = GetUserAgentString(true);

				// How to tell if a browser is an Android one:
				// http://android-developers.blogspot.com/2010/08/how-to-tell-if-browser-is-android-one.html
				bool bReturn = (userAgentString.Contains("android"));
				// iQ:				Mozilla/5.0 (Android; Linux armv7l; rv:10.0.1) Gecko/20100101 Firefox/10.0.1 Fennec/10.0.1|dev
				// Galaxy A5:		Mozilla/5.0 (Linux; U; Android 2.0; en-us; A5 Build/CUPCAKE) AppleWebKit/528.5+ (KHTML, like Gecko) Version/3.1.2 Mobile Safari/525.20.1
				// HTC Hero:		Mozilla/5.0 (Linux; U; Android 1.5; de-ch; HTC Hero Build/CUPCAKE) AppleWebKit/528.5+ (KHTML, like Gecko) Version/3.1.2 Mobile Safari/525.20.1
				// Motorolla Droid: Mozilla/5.0 (Linux; U; Android 2.0; en-us; Droid Build/ESD20) AppleWebKit/530.17 (KHTML, like Gecko) Version/4.0 Mobile Safari/530.17
				// G1:				Mozilla/5.0 (Linux; U; Android 1.1; en-gb; dream) AppleWebKit/525.10+ (KHTML, like Gecko) Version/3.0.4 Mobile Safari/523.12.2
				return bReturn;
			}
		}


		public static bool IsBlackBerryMode
		{
			get
			{
				string userAgentString = GetUserAgentString(true);
				return userAgentString.Contains("blackberry");
			}			
		}

		/// <summary>
		/// if iPhone is enabled, and running on BlackBerry
		/// </summary>
		public static bool IsJavascriptDisabled
		{
			get
			{
				// NOTE: iPhone is not disabled here
				if (IsBlackBerryMode)
				{
					return true;
				}
				return false;
			}
		}

		public static bool IsWebKitEnabled
		{
			get
			{
				if (!IsDesignMode)
				{					
					if (IsIPhoneMode)
					{
						return true;
					}

					// test for other WebKit environments
					string userAgentString = GetBrowserDetails(true);
					bool bReturn = (userAgentString.Contains("safari")
									|| GetUserAgentString(true).Contains("applewebkit"));

					return bReturn;
				}

				return false;
			}
		}

		public static bool IsWebKitTransformsSupported
		{
			get
			{
				var userAgentString = GetUserAgentString(true);
				
				// Older Android builds report WebKit yet are excluded here before the general
				// WebKit test.
				if (IsAndroidBrowserButNotCapable())
				{
					return false;
				}

				return IsWebKitEnabled;
			}
		}

		/// <summary>
		/// detects webkit-enabled Android browsers that are faulty
		/// </summary>
		private static bool IsAndroidBrowserButNotCapable()
		{
			var userAgentString = GetUserAgentString(true);

			// button doesn't work properly on Android 1.x and 2.x browsers
			// detection code taken from: http://developer.android.com/guide/practices/compatibility.html
			return (userAgentString.IndexOf("android 1.") != -1 || userAgentString.IndexOf("android 2.0") != -1 || userAgentString.IndexOf("android 2.1") != -1 || userAgentString.IndexOf("android 2.2") != -1);
		}

		/// <summary>
		/// Determines the client's interior area height (eg: browser window height minus any elements that are 
		/// part of the Operating System or the browser's user interface.
		/// </summary>
		public static int GetDeviceClientAreaHeight(bool includeNativeStatusBar, bool includeNativeUrlBar, bool includeNativeButtonBar)
		{
			// fullscreen is fixed to true, so the base height is always 356. Example: all three
			// bars included gives 356 + 20 + 60 + 44 = 480.
			bool fullscreen = true;
			int clientHeight = fullscreen ? 356 : 208;
			if (includeNativeStatusBar) clientHeight += 20; // (appstorebar?)
			if (includeNativeUrlBar) clientHeight += 60;
			if (includeNativeButtonBar) clientHeight += 44;
			return clientHeight;
		}






		/// <summary>
		/// Internal help for IWebApplicationMasterControl intetface
		/// </summary>
		internal static void RenderSpecialIPhoneMetas(Control masterControl, Page page)
		{
			// Metas are added only during a real request, and only when a page exists; Page.Header
			// requires a head element with runat="server".
			if (IsDesignMode || page == null)
			{
				return;
			}

			// viewport
			var viewportMeta = new HtmlMeta();
			viewportMeta.Name = "viewport";
			viewportMeta.Content = "width=device-width, initial-scale=1.0, minimum-scale=1.0, maximum-scale=1.0, user-scalable=no";
			// Each call appends a new viewport meta, so calling this twice per request renders
			// duplicate tags.
			page.Header.Controls.Add(viewportMeta);

			// handheld (Bberry)
			if (IsBlackBerryMode)
			{
				viewportMeta = new HtmlMeta();
				viewportMeta.Name = "HandheldFriendly";
				viewportMeta.Content = "true";
				page.Header.Controls.Add(viewportMeta);
			}

			// iphone-specific tags
			IWebApplicationMasterControl iPhoneAppMasterControl = (masterControl as IWebApplicationMasterControl);
			if (iPhoneAppMasterControl != null)
			{
				// touch icons (see http://developer.apple.com/library/safari/#documentation/AppleApplications/Reference/SafariWebContent/ConfiguringWebApplications/ConfiguringWebApplications.html#//apple_ref/doc/uid/TP40002051-CH3-SW4)
				RenderHomeScreenImage(iPhoneAppMasterControl, page, true);
				RenderHomeScreenImage(iPhoneAppMasterControl, page, false);

				// fullscreen
				if (iPhoneAppMasterControl.FullScreenCapable)
				{
					viewportMeta = new HtmlMeta();
					viewportMeta.Name = "apple-mobile-web-app-capable";
					viewportMeta.Content = "yes";
					page.Header.Controls.Add(viewportMeta);
				}

				// status bar coloring
				if (iPhoneAppMasterControl.StatusBarStyle == StatusBarStyle.Black)
				{
					viewportMeta = new HtmlMeta();
					viewportMeta.Name = "apple-mobile-web-app-status-bar-style";
					viewportMeta.Content = "black";
					page.Header.Controls.Add(viewportMeta);
				}
			}
		}

		private static void RenderHomeScreenImage(IWebApplicationMasterControl masterControl, Page page, bool icon)
		{
			string renderedResourceUrl;
			bool isDefaultResourceCreated = false;
			string rel;
			if (icon)
			{
				renderedResourceUrl = masterControl.HomeScreenImageUrl;
				// The built-in default image must not override a link the page author already
				// placed in the head; a custom url replaces it.
				if (renderedResourceUrl == "cres:HomeScreenIcon.png") isDefaultResourceCreated = true;
				// Android browsers are given the "precomposed" rel for the home-screen icon.
				if (IsAndroid)
				{
					rel = "apple-touch-icon-precomposed";
				}
				else
				{
					rel = "apple-touch-icon";
				}
			}
			else
			{
				renderedResourceUrl = masterControl.StartupImageUrl;
				if (renderedResourceUrl == "cres:StartupImage.png") isDefaultResourceCreated = true;
				rel = "apple-touch-startup-image";
			}
			// An empty or null url means no link is rendered and any existing link is left
			// untouched.
			if (string.IsNullOrEmpty(renderedResourceUrl)) return;
			string cleanedResourceUrl = masterControl.ResolveClientUrl(renderedResourceUrl);

			// Look for existing icon references
			ControlCollection headerControls = page.Header.Controls;
			// Only the first HtmlLink with the same rel is updated, so the head keeps at most one
			// link of this kind added by this method.
			for (int i = 0; i < headerControls.Count; i++)
			{
				Control ctrl = headerControls[i];
				var link = (ctrl as HtmlLink);
				if (link != null && link.Attributes["rel"] == rel)
				{
					if (isDefaultResourceCreated) return;
					link.Href = cleanedResourceUrl;
					return;
				}
			}

			// Add the required link, if needed
			var newIconLink = new HtmlLink();
			newIconLink.Attributes["rel"] = rel;
			newIconLink.Href = cleanedResourceUrl;
			headerControls.Add(newIconLink);
		}

		/// <summary>
		/// Never throws: failures and empty values yield "unknown", and design mode yields
		/// "design", so callers can call Contains without a null check.
		/// </summary>
		private static string GetBrowserDetails(bool toLower)
		{
			string browserString = "";
			try
			{
				if (!IsDesignMode)
				{
					browserString = HttpContext.Current.Request.Browser.Browser;
				}
				else
				{
					browserString = "design";
				}
				if (toLower) browserString = browserString.ToLower();
			}
			catch (Exception)
			{
			}
			if (string.IsNullOrEmpty(browserString)) return "unknown";
			return browserString;
		}

		/// <summary>
		/// Never throws or returns null: a missing UserAgent header becomes "unknown", and design
		/// mode yields "design".
		/// </summary>
		private static string GetUserAgentString(bool toLower)
		{
			string userAgentString = "";
			try
			{
				if (!IsDesignMode)
				{
					userAgentString = HttpContext.Current.Request.UserAgent;
				}
				else
				{
					userAgentString = "design";
				}
				if (toLower) userAgentString = userAgentString.ToLower();
			}
			catch (Exception)
			{
			}
			if (string.IsNullOrEmpty(userAgentString)) return "unknown";
			return userAgentString;
		}


		/// <summary>
		/// Resolve something of the form "res:ResourceExample.png" or "res:FunctionalExamples.Resources.ResourceExample.png" 
		/// or "cres:ResourceExample.png" 
		/// 
		/// Eg: if a "res:" prefix is supplied, we resolve a relative path from the project's root. Alternatively, a "cres:"
		/// prefix will result in the retrieval of files embedded as "assembly resources", eg as in ClientSide/MaskedEdit/MaskEditor.js     
		/// </summary>
		internal static string GetPlatformResourceUrl(Control parent, Page page, string uri)
		{
			// Without a page no resource URL can be built, so an empty string is returned.
			if (page == null)
			{
				return "";
			}

			string url = "";
			string rsrcPathName;

			// if has cres: prefix...
			if (uri.StartsWith("cres:"))
			{
				// "cres:" resources always resolve against this class's assembly, hence the null
				// parent; 5 and 4 below are the prefix lengths.
				rsrcPathName = uri.Remove(0, 5);
				url = GetControlWebSpecificResourceUrl(null, rsrcPathName, page);
			}

			// else if it has the standard res: prefix...
			else if (uri.StartsWith("res:"))
			{
				rsrcPathName = uri.Remove(0, 4);
				url = GetControlWebSpecificResourceUrl(parent, rsrcPathName, page);
			}

			// else no change
			else
			{
				// Plain urls go through ResolveClientUrl, so "~/" paths become relative to the
				// parent control; parent must not be null here.
				url = parent.ResolveClientUrl(uri);
			}

			// since HtmlLink is not known to work well with design mode
			// we will mount the content and have them work in Visual Studio
			if (HttpContext.Current == null)
			{
				string physicalPath = ResolvePhysicalPath(parent, url);
				if (File.Exists(physicalPath))
				{
					url = physicalPath;
				}
			}

			return url;
		}


		/// <summary>
		/// Gets the URL to a resource embedded in an assembly.
		/// </summary>
		private static string GetControlWebSpecificResourceUrl(Control parent, string rsrcPath, Page page)
		{
			string fullyQualifiedResourceName = rsrcPath;

			// if no parent is supplied, then see if the root assembly contains this resource
			if (parent == null)
			{
				// if the namepaces is already included in the resource name...
				if (rsrcPath.IndexOf("C1.Web.iPhone.Resources.") != -1)
				{
					//"C1.Web.iPhone.C1CoverFlow.Resources.History.htm"
					fullyQualifiedResourceName = rsrcPath;
				}

				// else we need to fully qualify it...
				else
				{
					//"C1.Web.iPhone.C1CoverFlow.Resources.History.htm"
					fullyQualifiedResourceName = string.Format("C1.Web.iPhone.Resources.{0}", rsrcPath);
				}

				return page.ClientScript.GetWebResourceUrl(typeof(Common), fullyQualifiedResourceName);
			}

			// else if a C1Button is supplied...
			if (parent is C1Button.C1Button)
			{
				if (rsrcPath.IndexOf("C1.Web.iPhone.C1Button.Resources.") != -1)
				{
					//C1.Web.iPhone.C1CoverFlow.Resources.History.htm
					fullyQualifiedResourceName = rsrcPath;
				}
				else
				{
					fullyQualifiedResourceName = string.Format("C1.Web.iPhone.C1Button.Resources.{0}", rsrcPath);
				}
				return page.ClientScript.GetWebResourceUrl(typeof(C1.Web.iPhone.C1Button.C1Button), fullyQualifiedResourceName);
			}

			// else if a C1CoverFlow is supplied...
			if (parent is C1CoverFlow.C1CoverFlow)
			{
				if (rsrcPath.IndexOf("C1.Web.iPhone.C1CoverFlow.Resources.") != -1)
				{
					// eg "C1.Web.iPhone.C1CoverFlow.Resources.History.htm"
					fullyQualifiedResourceName = rsrcPath;
				}
				else
				{
					// else we need to fully qualify it...
					fullyQualifiedResourceName = string.Format("C1.Web.iPhone.C1CoverFlow.Resources.{0}", rsrcPath);
				}
				return page.ClientScript.GetWebResourceUrl(typeof(C1.Web.iPhone.C1CoverFlow.C1CoverFlow), fullyQualifiedResourceName);
			}

			// else if a C1Dialog is supplied...
			if (parent is C1Dialog.C1Dialog)
			{
				if (rsrcPath.IndexOf("C1.Web.iPhone.C1Dialog.Resources.") != -1)
				{
					//"C1.Web.iPhone.C1Dialog.Resources.History.htm"
					fullyQualifiedResourceName = rsrcPath;
				}
				else
				{
					fullyQualifiedResourceName = string.Format("C1.Web.iPhone.C1Dialog.Resources.{0}", rsrcPath);
				}
				return page.ClientScript.GetWebResourceUrl(typeof(C1.Web.iPhone.C1Dialog.C1Dialog), fullyQualifiedResourceName);
			}

			// else if a C1LaunchPad is supplied...
			if (parent is C1LaunchPad.C1LaunchPad)
			{
				if (rsrcPath.IndexOf("C1.Web.iPhone.C1LaunchPad.Resources.") != -1)
				{
					//"C1.Web.iPhone.C1LaunchPad.Resources.History.htm"
					fullyQualifiedResourceName = rsrcPath;
				}
				else
				{
					fullyQualifiedResourceName = string.Format("C1.Web.iPhone.C1LaunchPad.Resources.{0}", rsrcPath);
				}
				return page.ClientScript.GetWebResourceUrl(typeof(C1.Web.iPhone.C1LaunchPad.C1LaunchPad), fullyQualifiedResourceName);
			}
			
			// else if a C1NavigationList is supplied...
			if (parent is C1NavigationList.C1NavigationList)
			{
				if (rsrcPath.IndexOf("C1.Web.iPhone.C1NavigationList.Resources.") != -1)
				{
					//"C1.Web.iPhone.C1NavigationList.Resources.History.htm"
					fullyQualifiedResourceName = rsrcPath;
				}
				else
				{
					fullyQualifiedResourceName = string.Format("C1.Web.iPhone.C1NavigationList.Resources.{0}", rsrcPath);
				}
				return page.ClientScript.GetWebResourceUrl(typeof(C1.Web.iPhone.C1NavigationList.C1NavigationList), fullyQualifiedResourceName);
			}

			// else if a C1PickerView is supplied...
			if (parent is C1PickerView.C1PickerView)
			{
				if (rsrcPath.IndexOf("C1.Web.iPhone.C1PickerView.Resources.") != -1)
				{
					//"C1.Web.iPhone.C1PickerView.Resources.History.htm"
					fullyQualifiedResourceName = rsrcPath;
				}
				else
				{
					fullyQualifiedResourceName = string.Format("C1.Web.iPhone.C1PickerView.Resources.{0}", rsrcPath);					
				}
				return page.ClientScript.GetWebResourceUrl(typeof(C1.Web.iPhone.C1PickerView.C1PickerView), fullyQualifiedResourceName);
			}

			// else if a C1SegmentedButtons is supplied...
			if (parent is C1SegmentedButtons.C1SegmentedButtons)
			{
				// try to access the resource
				if (rsrcPath.IndexOf("C1.Web.iPhone.C1SegmentedButtons.Resources.") != -1)
				{
					//"C1.Web.iPhone.C1SegmentedButtons.Resources.History.htm"
					fullyQualifiedResourceName = rsrcPath;
				}
				else
				{
					fullyQualifiedResourceName = string.Format("C1.Web.iPhone.C1SegmentedButtons.Resources.{0}", rsrcPath);
				}
				return page.ClientScript.GetWebResourceUrl(typeof(C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtons), fullyQualifiedResourceName);
			}

			// else if a C1TabBarController is supplied...
			if (parent is C1TabBarController.C1TabBarController)
			{
				// try to access the resource
				if (rsrcPath.IndexOf("C1.Web.iPhone.C1TabBarController.Resources.") != -1)
				{
					//"C1.Web.iPhone.C1TabBarController.Resources.History.htm"
					fullyQualifiedResourceName = rsrcPath;
				}
				else
				{
					fullyQualifiedResourceName = string.Format("C1.Web.iPhone.C1TabBarController.Resources.{0}", rsrcPath);
				}
				return page.ClientScript.GetWebResourceUrl(typeof(C1.Web.iPhone.C1TabBarController.C1TabBarController), fullyQualifiedResourceName);
			}

			// if a C1ViewPort is supplied also return the sctrip of C1ViewPort
			if (parent is C1ViewPort.C1ViewPort)
			{
				if (rsrcPath.IndexOf("C1.Web.iPhone.C1ViewPort.Resources.") != -1)
				{
					//"C1.Web.iPhone.C1ViewPort.Resources.History.htm"
					fullyQualifiedResourceName = rsrcPath;
				}
				else
				{
					fullyQualifiedResourceName = string.Format("C1.Web.iPhone.C1ViewPort.Resources.{0}", rsrcPath);
				}
				return page.ClientScript.GetWebResourceUrl(typeof(C1.Web.iPhone.C1ViewPort.C1ViewPort), fullyQualifiedResourceName);
			}

			// else if a C1ViewScroller is supplied...
			if (parent is C1ViewScroller.C1ViewScroller)
			{
				if (rsrcPath.IndexOf("C1.Web.iPhone.C1ViewScroller.Resources.") != -1)
				{
					//"C1.Web.iPhone.C1ViewScroller.Resources.History.htm"
					fullyQualifiedResourceName = rsrcPath;
				}
				else
				{
					fullyQualifiedResourceName = string.Format("C1.Web.iPhone.C1ViewScroller.Resources.{0}", rsrcPath);
				}
				return page.ClientScript.GetWebResourceUrl(typeof(C1.Web.iPhone.C1ViewScroller.C1ViewScroller), fullyQualifiedResourceName);
			}
						
			// else just return the string
			return rsrcPath;
		}







		/// <summary>
		/// Maps a control to the type whose resources and scripts it shares; the navigation-bar
		/// buttons deliberately report C1Button or C1SegmentedButtons. Unlisted controls fall back
		/// to the nearest base type in this library's namespace.
		/// </summary>
		public static Type GetC1WebiPhoneControlType(object control)
		{
			if (control is C1Button.C1Button)
			{
				return typeof(C1Button.C1Button);
			}
			else if (control is C1Calendar.C1Calendar)
			{
				return typeof(C1Calendar.C1Calendar);
			}
			else if (control is C1CoverFlow.C1CoverFlow)
			{
				return typeof(C1CoverFlow.C1CoverFlow);
			}
			else if (control is C1Dialog.C1Dialog)
			{
				return typeof(C1Dialog.C1Dialog);
			}
			else if (control is C1LaunchPad.C1LaunchPad)
			{
				return typeof(C1LaunchPad.C1LaunchPad);
			}
			else if (control is C1MultiView.C1MultiView)
			{
				return typeof(C1MultiView.C1MultiView);
			}
			else if (control is C1NavigationList.C1NavigationList)
			{
				return typeof(C1NavigationList.C1NavigationList);
			}
			else if (control is C1PickerView.C1PickerView)
			{
				return typeof(C1PickerView.C1PickerView);
			}
			else if (control is C1SegmentedButtons.C1SegmentedButtons)
			{
				return typeof(C1SegmentedButtons.C1SegmentedButtons);
			}
			else if (control is C1Slider.C1Slider)
			{
				return typeof(C1Slider.C1Slider);
			}
			else if (control is C1SwitchButton.C1SwitchButton)
			{
				return typeof(C1SwitchButton.C1SwitchButton);
			}
			else if (control is C1TabBarController.C1TabBarController)
			{
				return typeof(C1TabBarController.C1TabBarController);
			}
			else if (control is C1ViewPort.C1ViewPort)
			{
				return typeof(C1ViewPort.C1ViewPort);
			}
			else if (control is C1ViewPort.C1NavigationBarSegmentedButtons)
			{
				return typeof(C1SegmentedButtons.C1SegmentedButtons);
			}
			else if (control is C1ViewPort.C1NavigationBarLeftButton)
			{
				return typeof(C1Button.C1Button);
			}
			else if (control is C1ViewPort.C1NavigationBarRightButton)
			{
				return typeof(C1Button.C1Button);
			}
			else if (control is C1ViewScroller.C1ViewScroller)
			{
				return typeof(C1ViewScroller.C1ViewScroller);
			}
			return GetTrueType(control.GetType());
		}

		/// <summary>
		/// Walks base types until object, Control or Component and returns the first whose full
		/// name starts with "C1.Web.iPhone", so a user subclass maps to the library type it
		/// extends. If none match, the given type is returned unchanged.
		/// </summary>
		private static Type GetTrueType(Type type)
		{
			for (Type iter = type; (iter != (typeof(object)) && (iter != typeof(System.Web.UI.Control)) && (iter != typeof(System.ComponentModel.Component))); iter = iter.BaseType)
			{
				// does the namespace start with this library's namespace?
				if (iter.FullName.StartsWith("C1.Web.iPhone"))
				{
					return iter;
				}
			}
			return type;
		}
	}


}
