#pragma warning disable 1591

namespace LorvoVik
{
	/// <summary>
	/// String resources.
	/// </summary>
	public static class Strings
	{
		/// <summary>
		/// The ResourceManager instance used to access application strings.
		/// </summary>
		private static System.Resources.ResourceManager s_ResourceManager = null;

		/// <summary>
		/// Gets or sets a ResourceManager instance, which has been setup to
		/// work with the strings resources.
		/// </summary>
		public static System.Resources.ResourceManager ResourceManager
		{
			// Returns whatever the setter last assigned. Because the static field starts as null,
			// this is null until something is assigned.
			get { return s_ResourceManager; }
			// One static field backs this property, so an assignment replaces the instance for
			// every caller in the process. No check is made, so assigning null is accepted and
			// brings back the initial state.
			set { s_ResourceManager = value; }
		}

		/// <summary>
		/// Gets the globalization culture to use for string resources.
		/// </summary>
		public static System.Globalization.CultureInfo UICulture
		{
			// Not stored: each read returns CultureInfo.CurrentUICulture as it stands on the
			// calling thread at that moment. A culture change made on that thread before the read
			// is therefore reflected.
			get { return System.Globalization.CultureInfo.CurrentUICulture; }
		}

		/// <summary>
		/// The properties from here on all follow one pattern; this is the first of them.
		/// </summary>
		public static string ElveRaLongName
		{
			get
			{
				// Inside a property getter, GetCurrentMethod yields the compiler-generated
				// accessor, here get_ElveRaLongName, whose DeclaringType is Strings. That accessor
				// and the literal are the only inputs to GetString. Renaming a property, or moving
				// it into another nested class, changes the accessor that is passed.
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "VelteNor Studio Live");
			}
		}

		public static string Unknown
		{
			get
			{
				// A fresh GetString call runs on every read. Code that reads this in a loop
				// repeats the lookup each time rather than reusing an earlier value.
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Unknown");
			}
		}

		public static string Checking
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Checking...");
			}
		}

		public static string Error
		{
			get
			{
				// Captions.Error has the same English text, but its accessor is declared on
				// Strings.Captions rather than Strings. GetString therefore receives a different
				// method, and the two can resolve to different values.
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Error");
			}
		}

		public static string NotInstalled
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "NotInstalled");
			}
		}

		public static string LatestInstalled
		{
			get
			{
				// Holds no placeholder, unlike MainForm.LatestInstalled, whose text carries {0}.
				// Passing this one to string.Format with an argument simply drops the argument,
				// because unused arguments are ignored.
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Latest installed");
			}
		}

		public static string NotAvailable
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Not available");
			}
		}

		public static string NotLicensed
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Not licensed");
			}
		}

		public static string Timeout
		{
			get
			{
				// UpdateEngine.Result.Timeout shares this property name but holds a longer
				// message. Which one a caller gets depends only on the class it names.
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Operation timed out.");
			}
		}

		public static string Ready
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Ready");
			}
		}

		public static string Processing
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Processing");
			}
		}

		public static string Success
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Success");
			}
		}

		public static string Failed
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Failed");
			}
		}

		public static string Aborted
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Aborted");
			}
		}

		public static string Warning
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Warning");
			}
		}

		public static string BuildNotAvailable
		{
			get
			{
				// The literal reads "Not found" while the property name differs in wording.
				// UpdateEngine.Result.BuildNotAvailable is a separate accessor with its own text.
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Not found");
			}
		}

		public static string NewBuildNotAvailable
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Up to date");
			}
		}

		public static string BuildNewLicReqdFmt
		{
			get
			{
				// Wraps one value in a suffix: formatting with "2.0.1" gives "2.0.1 (new license
				// required)". The value is inserted as is, with no quoting.
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "{0} (new license required)");
			}
		}

		public static string VerExpiredFmt
		{
			get
			{
				// Same shape as BuildNewLicReqdFmt: formatting with "2.0.1" gives "2.0.1
				// (expired)".
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "{0} (expired)");
			}
		}

		public static string OtherProducts
		{
			get
			{
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Other Products");
			}
		}

		public static string ErrorFmt
		{
			get
			{
				// The two \r\n pairs leave a blank line between the heading and the inserted text.
				// For example, formatting with "Access denied" yields "Error:", an empty line,
				// then "Access denied".
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Error:\r\n\r\n{0}");
			}
		}

		public static string FatalErrorFmt
		{
			get
			{
				// Same layout as ErrorFmt, with a different heading. A single argument fills {0}
				// after the blank line.
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Fatal error:\r\n\r\n{0}");
			}
		}

		public static string ConfirmAbort
		{
			get
			{
				// No placeholder, so the text can be shown as is without string.Format.
				return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Are you sure you want to abort ElveRa and exit?");
			}
		}

		/// <summary>
		/// Web addresses go through the same GetString call as display text, so their values come
		/// from that lookup rather than from a constant.
		/// </summary>
		public static class C1Urls
		{
			public static string Website
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "http://www.veltenor.com");
				}
			}

			public static string Newsgroup
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "http://our.veltenor.com/groups/general/veltenor-live/forum/");
				}
			}

			public static string Help
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "http://helpcentral.veltenor.com/nethelp/elvera/");
				}
			}
		}

		/// <summary>
		/// Each getter returns a short description of a warning or confirmation rather than the
		/// message itself. These descriptions read as labels for messages whose full wording sits
		/// in other nested classes, for example TurnVersionSpecificOff next to
		/// MainForm.TurnOffVersionSpecificWarning.
		/// </summary>
		public static class MessageNames
		{
			public static string VisualStudioRunning
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Warn that Visual Studio is running");
				}
			}

			public static string TurnVersionSpecificOff
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Warn that updating assemblies may break old projects");
				}
			}

			public static string InstallOldVersion
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Confirm updating to older version");
				}
			}

			public static string InstallLicRenewalRequired
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Confirm updating to unlicensed version");
				}
			}

			public static string InstallLicRenewalRequiredOldVerAvail
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Confirm updating to unlicensed version when licensed update exists");
				}
			}

			public static string WarnDloadBaseProduct
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Confirm downloading base product");
				}
			}

			public static string WarnOnAbort
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Confirm aborting ElveRa");
				}
			}

			public static string WarnOnNoPlatformFilters
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Warn that no platforms were selected (all will be shown)");
				}
			}

			public static string WarnOnPlatformsChanged
			{
				get
				{
					// The apostrophe after "platforms" is part of the literal and does not affect
					// formatting, since only braces are special to string.Format.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Warn that platforms' list changes require ElveRa restart");
				}
			}

			public static string WarnNoProductsMatchFilter
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Warn that no products match the currently selected filter");
				}
			}
		}

		/// <summary>
		/// Short titles. Warning and Error repeat top-level texts, but because they go through
		/// separate accessors, a translation can differ between a title and a status word.
		/// </summary>
		public static class Captions
		{
			public static string Message
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Message");
				}
			}

			public static string Warning
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Warning");
				}
			}

			public static string Confirm
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Confirm");
				}
			}

			public static string Error
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Error");
				}
			}

			public static string Fatal
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Fatal Error");
				}
			}
		}

		public static class Program
		{
			public static string OnlyOneElveRa
			{
				get
				{
					// Uses a bare \n line break rather than the \r\n pairs found elsewhere, so the
					// text is two lines joined by a single newline character.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "ElveRa is already running.\nOnly one instance of ElveRa can run at a time.");
				}
			}

			public static string ElveRaInitErrorFmt
			{
				get
				{
					// A single argument lands after the colon and space. For example, "missing
					// file" produces the error prefix followed by "missing file".
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "ElveRa initialization error: {0}");
				}
			}
		}

		public static class ViewReadmeDialog
		{
			public static string CantGetReadmeFmt
			{
				get
				{
					// Needs two arguments: {0} is placed inside double quotes and {1} after a
					// blank line. For example, ("notes", "timeout") gives Cannot get readme for
					// "notes", error:, an empty line, then timeout.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot get readme for \"{0}\", error:\r\n\r\n{1}");
				}
			}

			public static string FindFailed
			{
				get
				{
					// Same message role as MainForm.TextFindFailed, with different wording. The
					// two are separate accessors and are not interchangeable by text.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Text not found.");
				}
			}

			public static string LineColFmt
			{
				get
				{
					// Expects the line number first, then the column: (12, 5) gives "Line: 12,
					// Col: 5". Supplying only one argument makes string.Format throw
					// FormatException, because {1} has nothing to refer to.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Line: {0}, Col: {1}");
				}
			}

			public static string SaveAsTextFilter
			{
				get
				{
					// Four segments separated by '|' form two entries, each a description followed
					// by a wildcard pattern. A translated value has to keep the separators and
					// patterns, or descriptions and patterns fall out of step.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Text Files (*.txt)|*.txt|All Files (*.*)|*.*");
				}
			}

			public static string SaveAsHtmlFilter
			{
				get
				{
					// Same two-entry shape as SaveAsTextFilter, with an HTML pattern in the first
					// entry.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "HTML Files (*.html)|*.html|All Files (*.*)|*.*");
				}
			}

			public static string SaveFileErrFmt
			{
				get
				{
					// Separates heading and message with \n\n, whereas SaveErrFmt uses \r\n\r\n.
					// Both put one blank line before the inserted text.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot save file:\n\n{0}");
				}
			}

			public static string SaveErrFmt
			{
				get
				{
					// One argument after a blank line; the heading differs from SaveFileErrFmt.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot save readme, error:\r\n\r\n{0}");
				}
			}

			public static string MoreFonts
			{
				get
				{
					// The angle brackets are part of the literal text, so the entry stands apart
					// from real font names.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "<more fonts...>");
				}
			}

			public static string DefaultSaveReadmeName
			{
				get
				{
					// Returned value is a file name, so a translated value still has to be valid
					// as one.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "readme.txt");
				}
			}

			public static string CaptionFmt
			{
				get
				{
					// Joins two values with a spaced hyphen: ("A", "B") gives "A - B". The order
					// of the arguments decides which value comes first.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "{0} - {1}");
				}
			}
		}

		public static class MainForm
		{
			/// <summary>
			/// Column headers pair with the ColTt tooltips below by suffix. ColHdrProduct goes with
			/// ColTtProduct, and the same holds for the four other columns.
			/// </summary>
			public static string ColHdrProduct 
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Product");
				}
			}

			public static string ColHdrInstalledVersion
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Installed version");
				}
			}

			public static string ColHdrLicense
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "License valid through");
				}
			}

			public static string ColHdrAvailableVersion
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Available update");
				}
			}

			public static string ColHdrAvailableLicensedVersion
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Available licensed update");
				}
			}

			public static string ColTtProduct
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Shows the name of a VelteNor product or studio");
				}
			}

			public static string ColTtInstalledVersion
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Shows the version of the product that is currently installed on this system");
				}
			}

			public static string ColTtLicense
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Shows the last period (year and release) when the license currently installed on this system is still valid");
				}
			}

			public static string ColTtAvailableVersion
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Shows the latest available update for the product");
				}
			}

			public static string ColTtAvailableLicensedVersion
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Shows the latest available update for the product that is still covered by the license currently installed on this system");
				}
			}

			public static string MainAsmbStatusFmt
			{
				get
				{
					// One argument after the colon: "1.2.3" gives "Main assembly: 1.2.3".
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Main assembly: {0}");
				}
			}

			public static string LatestInstalled
			{
				get
				{
					// Unlike the top-level LatestInstalled, this text carries {0}, so callers
					// supply the value shown after the colon.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Latest installed: {0}");
				}
			}

			public static string ViewLogButtonCaption
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "View Log...");
				}
			}

			public static string StopButtonCaption
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Stop");
				}
			}

			public static string GettingProductVersion
			{
				get
				{
					// Holds a placeholder despite having no Fmt suffix. {0} is wrapped in double
					// quotes, so "X" gives Getting info about "X".... DownloadingProduct,
					// UnzippingProduct and InstallingProduct have the same shape.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Getting info about \"{0}\"...");
				}
			}

			public static string DownloadingProduct
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Downloading \"{0}\"...");
				}
			}

			public static string UnzippingProduct
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Unzipping \"{0}\"...");
				}
			}

			public static string InstallingProduct
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Installing \"{0}\"...");
				}
			}

			public static string SplashErrorFmt
			{
				get
				{
					// A single \r\n puts the inserted message on the line directly below the
					// heading, with no blank line.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Initialization error:\r\n{0}");
				}
			}

			public static string VSRunningWarning
			{
				get
				{
					// The \n splits the message into two lines: a detection notice and a
					// recommendation.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "ElveRa has detected that one or more instances of Microsoft Visual Studio are running.\nIt is recommended that you close all instances of Visual Studio before proceeding.");
				}
			}

			public static string TurnOffVersionSpecificWarning
			{
				get
				{
					// No placeholder. The escaped double quotes around Specific Version are part
					// of the text, and the \n\n pairs separate three paragraphs, the last being
					// the question.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Updating assemblies may prevent existing projects that reference them from building correctly if the references are version-specific.\n\nTo avoid such issues, either make sure all references in your projects have the \"Specific Version\" property set to false, or run the C1Updater utility to update your projects automatically.\n\nDo you wish to continue?");
				}
			}

			public static string ProductNotInstalledFmt
			{
				get
				{
					// {0} appears inside single quotes. ProductsNotInstalled below is the plural
					// form and takes no argument.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "'{0}' cannot be updated because it is not installed.");
				}
			}

			public static string ProductsNotInstalled
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Products cannot be updated because they are not installed.");
				}
			}

			public static string ChkLicWarnUnlicensedLicAvailFmt
			{
				get
				{
					// Takes three arguments: {0} appears three times, {1} twice and {2} once. For
					// example, ("Grid", "3.0", "2.5") names Grid throughout, offers 3.0 as the
					// unlicensed version and 2.5 as the licensed one.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Updating {0} to version {1} requires a license renewal. If you choose to install this update, {0} will no longer be licensed on your system.\n\nAn older update for {0} that is covered by your license (version {2}) is available, you can select the \"Update to licensed\" menu option to download and install it.\n\nDo you wish to continue and install version {1} anyway?");
				}
			}

			public static string ChkLicWarnUnlicensedFmt
			{
				get
				{
					// Uses only {0} and {1}. Passing the three-argument array prepared for
					// ChkLicWarnUnlicensedLicAvailFmt still works, because string.Format ignores
					// unused arguments.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Updating {0} to version {1} requires a license renewal. If you choose to install this update, {0} will no longer be licensed on your system.\n\nDo you wish to continue and install version {1} anyway?");
				}
			}

			public static string ChkLicWarnInstOldFmt
			{
				get
				{
					// {1} appears twice, once in the opening sentence and once in the closing
					// question. The double-quoted menu name is literal text.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "You're about to update {0} to version {1} which is older than the latest available. This update may fail if the product's installation structure has changed between the two versions.\n\nIf it fails, you may select \"Download Product Archive\" from the context menu, and install the product manually.\n\nDo you wish to continue and try to install version {1} anyway?");
				}
			}

			public static string ChkBasedProductDloadFmt
			{
				get
				{
					// Two arguments, with {1} used twice. For example, ("Part", "Suite") reads
					// Part is included in Suite, then asks whether to download Suite.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "{0} is included in {1}.\n\nDo you want to continue and download {1}?");
				}
			}

			public static string MenuChkSel
			{
				get
				{
					// The '&' before a letter is kept in the returned caption and marks that
					// letter as the access key. A translation that drops it loses the key.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&Check Selected Products");
				}
			}

			public static string MenuChkFmt
			{
				get
				{
					// For example, "X" gives "&Check X". The inserted value follows the access-key
					// letter, so it does not change which key is marked.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&Check {0}");
				}
			}

			public static string MenuChkStudioFmt
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&Check Products in {0}");
				}
			}

			public static string MenuUpdToLatest
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&Update to Latest Version");
				}
			}

			public static string MenuUpdSelToLatest
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&Update Selection to Latest Versions");
				}
			}

			public static string MenuUpdSelToLicensed
			{
				get
				{
					// Here the '&' sits before "Licensed" instead of at the start, so this item's
					// access key is L rather than U.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Update Selection to Latest &Licensed Versions");
				}
			}

			public static string MenuUpdToLatestFmt
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&Update {0} to Latest Version");
				}
			}

			public static string MenuUpdToLicensed
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Update to Latest &Licensed Version");
				}
			}

			public static string MenuUpdToLicensedFmt
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Update {0} to Latest &Licensed Version");
				}
			}

			public static string MenuUpdProdToVerFmt
			{
				get
				{
					// Needs two arguments, name then version: ("X", "2.0") gives "Update X to
					// 2.0". There is no access-key marker in this caption.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Update {0} to {1}");
				}
			}

			public static string MenuViewReadme
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "View &Readme...");
				}
			}

			public static string MenuViewReadmeFmt 
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "View &Readme for {0}...");
				}
			}

			public static string MenuViewReadmeNameFmt 
			{
				get
				{
					// The '&' comes right before {0}, so the access key becomes the first
					// character of whatever value is inserted.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "View &{0}...");
				}
			}

			public static string MenuDownloadFmt
			{
				get
				{
					// One argument after "Download". MenuBuildFmt below has the same shape with
					// "Build".
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Download {0}");
				}
			}

			public static string MenuBuildFmt
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Build {0}");
				}
			}

			public static string MenuLatestBuild 
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Latest Build");
				}
			}

			public static string MenuLicensedBuild 
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Licensed Build");
				}
			}

			public static string MenuUpdateAll 
			{
				get
				{
					// Paired with MenuUpdateAllTip, which carries the longer description of the
					// same command.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Update A&ll Products");
				}
			}

			public static string MenuUpdateAllTip 
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Update all products to latest versions");
				}
			}

			public static string MenuCheckAll 
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Check &All Products");
				}
			}

			public static string MenuCheckAllTip 
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Check available versions for all products");
				}
			}

			public static string MenuUpdateSomeFmt 
			{
				get
				{
					// {0} sits between "All" and "Products": "X" gives "Update A&ll X Products".
					// The access key stays on the l of All.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Update A&ll {0} Products");
				}
			}

			public static string MenuUpdateSomeTipFmt 
			{
				get
				{
					// Tooltip counterpart of MenuUpdateSomeFmt, taking the same single argument.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Update all {0} products to latest versions");
				}
			}

			public static string MenuCheckSomeFmt 
			{
				get
				{
					// Same shape as MenuUpdateSomeFmt, starting with "Check".
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Check A&ll {0} Products");
				}
			}

			public static string MenuCheckSomeTipFmt 
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Check available versions for all {0} products");
				}
			}

			public static string LogHideLog
			{
				get
				{
					// LogHideLog and LogShowLog form a pair of opposite captions, differing only
					// in the first word.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Hide update log");
				}
			}

			public static string LogShowLog
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Show update log");
				}
			}

			public static string LogCaption
			{
				get
				{
					// The trailing colon is part of the text.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Update Log:");
				}
			}

			public static string LogViewLnk
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Click to view log");
				}
			}

			public static string DownloadErrCaption
			{
				get
				{
					// Returns a short title word, "Download", rather than a sentence.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Download");
				}
			}

			public static string DownloadCantGetUrl
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot retrieve product URL");
				}
			}

			public static string CannotShowOnlineHelpFmt
			{
				get
				{
					// A single \r\n separates the heading from the inserted message.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot show online help:\r\n{0}");
				}
			}

			public static string TextFindLabel
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Find:");
				}
			}

			public static string FilterLabel
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Filter:");
				}
			}

			public static string TextFindFailed
			{
				get
				{
					// Separate accessor from ViewReadmeDialog.FindFailed, with different wording
					// for a similar outcome.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Search string not found.");
				}
			}

			public static string NoProductsMatchFilter
			{
				get
				{
					// No placeholder; the sentence ends with its own full stop.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "No products match the currently selected filter.");
				}
			}
		}

		public static class UpdateEngine
		{
			public static string C1LicensingRunningWarning
			{
				get
				{
					// One long sentence with no placeholder. It names the Retry and Cancel choices
					// in its text, and the button labels themselves come from MessageForm.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "While trying to update the C1LicenseActivation utility ElveRa has detected that it is currently running. Please close all running instances of C1LicenseActivation and press Retry to update it, or press Cancel to skip updating C1LicenseActivation at this time.");
				}
			}

			public static string CanNotCreateTempDir
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot create temporary directory.");
				}
			}

			public static string CanNotCreateBackupDir
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot create backup directory for updates.");
				}
			}

			public static string ProductInstallLogCaption
			{
				get
				{
					// Two arguments, name then version, each in its own pair of quotes or
					// parentheses. The text ends with \r\n\r\n, so anything appended directly
					// starts after a blank line.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "'{0}' was updated to new version ({1})\r\nThe following files were replaced with new versions:\r\n\r\n");
				}
			}

			public static string BackupingFile
			{
				get
				{
					// Ends with " ... " and no line break, so whatever is appended next lands on
					// the same line. CopyingFile, RegisteringFile, InstallingIntoGac and
					// InstallingTemplate end the same way.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Backuping {0} to {1} ... ");
				}
			}

			public static string CopyingFile
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Copying {0} to {1} ... ");
				}
			}

			public static string RegisteringFile
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Registering {0} ... ");
				}
			}

			public static string InstallingIntoGac
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Installing into GAC {0} ... ");
				}
			}

			public static string InstallingTemplate
			{
				get
				{
					// Two arguments: the template first, the destination second.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Installing template {0} into {1} ... ");
				}
			}

			public static string SUCCESS
			{
				get
				{
					// Upper-case texts kept apart from the top-level Success and Failed, which use
					// mixed case and separate accessors.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "SUCCESS");
				}
			}

			public static string FAILED
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "FAILED");
				}
			}

			/// <summary>
			/// Each message below is reached through Strings.UpdateEngine.Errors, so its accessor's
			/// DeclaringType is that doubly nested class.
			/// </summary>
			public static class Errors
			{
				public static string ProductNotInstalled
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Product is not installed.");
					}
				}

				public static string RollingBack
				{
					get
					{
						// Two arguments, each inserted as is without quotes: the item being
						// replaced, then its replacement.
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Rolling back, replacing {0} with {1}");
					}
				}

				public static string Register2005Templates
				{
					get
					{
						// Register2005Templates and Register2008Templates differ only in the year
						// inside the text. Each puts the error on the line after the heading.
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot register templates in VS2005, error:\r\n{0}");
					}
				}

				public static string Register2008Templates
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot register templates in VS2008, error:\r\n{0}");
					}
				}

				public static string DevEnvError
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Process devenv.exe exited with error");
					}
				}

				public static string VS2005NotInstalled
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "VS2005 is not installed");
					}
				}

				public static string VS2008NotInstalled
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "VS2008 is not installed");
					}
				}

				public static string GacInstallFailed
				{
					get
					{
						// Two arguments: {0} goes into the heading and {1} after a blank line.
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot install {0} into GAC, error:\r\n\r\n{1}");
					}
				}

				public static string CantInitializeGacutil
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot initialize gacutil.exe");
					}
				}

				public static string NoReadmeFound
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "No readme found");
					}
				}

				public static string InstallProductError
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Exception occurred while installing product:\r\n{0}");
					}
				}

				public static string ProductFileNotExists
				{
					get
					{
						// One argument inside double quotes.
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot find file \"{0}\" in downloaded zip file.");
					}
				}

				public static string InternalError
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Internal error");
					}
				}

				public static string Extracting
				{
					get
					{
						// Two arguments on separate blocks: {0} directly after the heading line,
						// and {1} after a blank line and an "Error:" line.
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Exception occurred while extracing files from archive:\r\n{0}\r\n\r\nError:\r\n{1}");
					}
				}

				public static string CantCreateDir
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot create directory:\r\n{0}");
					}
				}

				public static string CantMoveFile
				{
					get
					{
						// CantMoveFile and CantCopyFile each take source then destination, both
						// double-quoted. CantRegisterFile below takes only one argument.
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot move file \"{0}\" to \"{1}\"");
					}
				}

				public static string CantCopyFile
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot copy file \"{0}\" to \"{1}\"");
					}
				}

				public static string CantRegisterFile
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot register file \"{0}\"");
					}
				}

				public static string GetLatestProductUrl
				{
					get
					{
						// One argument placed on the line after the heading.
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot retrieve information about the latest product version, error message:\r\n{0}");
					}
				}

				public static string CantGetProdInfoFmt
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot download product info, error was:\r\n{0}");
					}
				}

				public static string CantGetProductsFmt
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot get products list, error was:\r\n{0}");
					}
				}

				public static string CantGetDropZipListFmt 
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot download product file list, error was:\r\n{0}");
					}
				}

				public static string BadProdInfo
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Bad product info file structure.");
					}
				}

				public static string ProdInfoCantFindNodeFmt
				{
					get
					{
						// One argument, placed inside double quotes within the sentence.
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot find node \"{0}\" in the product info file.");
					}
				}

				public static string BadProdInfoFmt
				{
					get
					{
						// Two arguments: a double-quoted name, then the error after a blank line.
						// A further paragraph follows, separated by \n\n.
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot parse downloaded product info for \"{0}\", error was:\n\n{1}\n\nPlease contact VelteNor support and let them know about the problem.");
					}
				}

				public static string UnknownProduct
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Unknown product");
					}
				}
			}

			/// <summary>
			/// Short result texts. Success shares its English text with the top-level Success, but
			/// its accessor is declared on this class.
			/// </summary>
			public static class Result
			{
				public static string Success
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Success");
					}
				}

				public static string Aborted
				{
					get
					{
						// Text differs from the top-level Aborted even though the property name is
						// the same.
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "User abort");
					}
				}

				public static string Timeout
				{
					get
					{
						// Two lines joined by \n. The second mentions the Retry choice, with
						// "Retry" in escaped double quotes that are part of the text.
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Timeout accessing the web service.\nIf you click \"Retry\", web access timeout will be increased. You can adjust or reset it later in the program options dialog.");
					}
				}

				public static string BuildNotAvailable
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Build not available");
					}
				}

				public static string NewBuildNotAvailable
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "New build not available");
					}
				}

				public static string Unexpected
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Unexpected error");
					}
				}
			}
		}

		public static class SplashForm
		{
			public static string InitializingInternalStructures
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Initializing internal structures...");
				}
			}

			public static string CheckingForElveRaUpdates
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Checking for ElveRa updates...");
				}
			}

			public static string CheckingForC1LicensingUpdates
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Checking for C1Licensing Updates...");
				}
			}

			public static string LoadingProductList
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Loading product list...");
				}
			}

			public static string UnableConnectToWebServiceFmt
			{
				get
				{
					// One argument between two blank lines, followed by a closing sentence.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Unable to connect to the Web Service, error was:\n\n{0}\n\nPlease check your network connection.");
				}
			}
		}

		public static class LoadProgress
		{
			public static string SearchingProducts
			{
				get
				{
					// No placeholder. LoadProgress holds one fixed message and several formatted
					// ones.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Searching for installed VelteNor products...");
				}
			}

			public static string ScanRootDirFmt
			{
				get
				{
					// The value is followed directly by a colon: "D" gives "Scanning root
					// directory D:".
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Scanning root directory {0}:");
				}
			}

			public static string UpdatingProdsFmt
			{
				get
				{
					// {0} is followed by a percent sign, so passing 40 gives "Updating product
					// list, 40% complete...". The sign is literal text, not the percent format
					// specifier.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Updating product list, {0}% complete...");
				}
			}

			public static string UpdatingProdInfos
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Updating product descriptors...");
				}
			}

			public static string ProcessingFmt
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Processing {0}...");
				}
			}

			public static string ProcessingXDone
			{
				get
				{
					// Two arguments, a quoted name then a percentage. For example, ("X", 75) gives
					// Processing "X", 75% complete....
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Processing \"{0}\", {1}% complete...");
				}
			}

			public static string UpdatingProdFmt
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Updating product info for \"{0}\"");
				}
			}
		}

		public static class UpdateLog
		{
			/// <summary>
			/// Col1 to Col5 hold the log grid's headers in order: time, product, original version,
			/// new version, status.
			/// </summary>
			public static string BackupFiles
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Backup files");
				}
			}

			public static string Col1
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Time");
				}
			}

			public static string Col2
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Product");
				}
			}

			public static string Col3
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Original version");
				}
			}

			public static string Col4
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "New version");
				}
			}

			public static string Col5
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Status");
				}
			}
		}

		public static class DownloadCtl
		{
			public static string Forever
			{
				get
				{
					// Word used in place of a duration, beside the formatted texts below.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "forever");
				}
			}

			public static string HoursFmt
			{
				get
				{
					// The custom format "0.#" shows at most one decimal digit and drops it when it
					// is zero: 1.5 gives "1.5 hours" and 2.0 gives "2 hours". A string argument
					// ignores the format and is printed as is.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "{0:0.#} hours");
				}
			}

			public static string MinutesFmt
			{
				get
				{
					// Same "0.#" rule as HoursFmt: 30.0 gives "30 minutes".
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "{0:0.#} minutes");
				}
			}

			public static string SecondsFmt
			{
				get
				{
					// The format "0" shows no decimals, so the value is rounded to a whole number:
					// 42.0 gives "42 seconds".
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "{0:0} seconds");
				}
			}
		}

		public static class ProductBuildsDialog
		{
			public static string TitleFmt
			{
				get
				{
					// One argument placed before the colon: "X" gives "X: Available Builds".
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "{0}: Available Builds");
				}
			}

			public static string StatusStart
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Retrieving builds...");
				}
			}

			public static string StatusFinalFmt
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Retrieving builds, {0} found so far...");
				}
			}

			public static string StatusWorkingFmt
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Total of {0} builds found.");
				}
			}

			public static string ErrorGettingBuildsFmt
			{
				get
				{
					// One argument after a blank line, made by two \r\n pairs.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Error retrieving available builds:\r\n\r\n{0}");
				}
			}

			public static string ChooseFolderCaption
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Choose Target Folder for Downloaded Files");
				}
			}

			/// <summary>
			/// Column headers for a two-column grid: version in Col1, address in Col2.
			/// </summary>
			public static class fgUrls
			{
				public static string Col1
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Version");
					}
				}

				public static string Col2
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "URL");
					}
				}
			}
		}

		public static class Utils
		{
			public static string FileExistsFmt
			{
				get
				{
					// One argument inserted without quotes, ahead of an overwrite question.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "File {0} exists. Overwrite?");
				}
			}

			public static string FileSaveCaption
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Save Downloaded Archive As...");
				}
			}

			public static string FileSaveFilter
			{
				get
				{
					// Two entries in the same '|'-separated description/pattern layout as the
					// readme filters: zip archives first, then all files.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Zip Archives (*.zip)|*.zip|All Files (*.*)|*.*");
				}
			}

			public static string DownloadFailedFmt
			{
				get
				{
					// One argument after a blank line made with \n\n.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Download failed:\n\n{0}");
				}
			}
		}

		public static class Filters
		{
			public static string ProdAll
			{
				get
				{
					// Parentheses are part of the text and mark a non-filter entry, the same way
					// PlatAll does.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "(no filter)");
				}
			}

			public static string ProdUpdatesAvailable
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Updates are available");
				}
			}

			public static string InstalledProducts
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Installed products");
				}
			}

			public static string ProdPlatformFmt
			{
				get
				{
					// One argument after the colon: "X" gives "Platform: X".
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Platform: {0}");
				}
			}

			public static string PlatAll
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "(all)");
				}
			}

			public static string PlatDotNetFmt
			{
				get
				{
					// The literal ".0" follows the placeholder, so 4 gives ".NET 4.0". A value
					// that already contains ".0" would show it twice, for example "4.0" gives
					// ".NET 4.0.0".
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), ".NET {0}.0");
				}
			}

			public static string PlatSilverlightFmt
			{
				get
				{
					// The argument is inserted after the name unchanged, with no added suffix,
					// unlike PlatDotNetFmt.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Silverlight {0}");
				}
			}

			public static string PlatWindowsPhoneFmt
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Windows Phone {0}");
				}
			}
		}

		public static class ProductItemTypes
		{
			/// <summary>
			/// Lower-case descriptions of item kinds. The template entries come in plain, 2005 and
			/// 2008 variants for each language and template kind.
			/// </summary>
			public static string FileMain
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "main file");
				}
			}

			public static string File
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "file");
				}
			}

			public static string Registry
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "registry data");
				}
			}

			public static string VBItemTemplate
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "VB item template");
				}
			}

			public static string VBProjectTemplate
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "VB project template");
				}
			}

			public static string CSItemTemplate
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "C# item template");
				}
			}

			public static string CSProjectTemplate
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "C# project template");
				}
			}

			public static string VBItemTemplate2005
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "VB item template for VS2005");
				}
			}

			public static string VBProjectTemplate2005
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "VB project template for VS2005");
				}
			}

			public static string CSItemTemplate2005
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "C# item template for VS2005");
				}
			}

			public static string CSProjectTemplate2005
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "C# project template for VS2005");
				}
			}

			public static string VBItemTemplate2008
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "VB item template for VS2008");
				}
			}

			public static string VBProjectTemplate2008
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "VB project template for VS2008");
				}
			}

			public static string CSItemTemplate2008
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "C# item template for VS2008");
				}
			}

			public static string CSProjectTemplate2008
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "C# project template for VS2008");
				}
			}
		}

		public static class MessageForm
		{
			public static string TT_chkDoNotShowAgain
			{
				get
				{
					// TT_ names hold tooltip texts. This one has two lines joined by \r\n, and the
					// parenthesised menu path is literal text.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Check to suppress showing this warning in the future.\r\nYou can review/change suppressed warnings in program options (File | Options).");
				}
			}

			public static string ButtonOK
			{
				get
				{
					// Each button caption marks a different access-key letter (O, C, A, R, I, Y,
					// N), so no two of these captions share a key.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&OK");
				}
			}

			public static string ButtonCancel
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&Cancel");
				}
			}

			public static string ButtonAbort
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&Abort");
				}
			}

			public static string ButtonRetry
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&Retry");
				}
			}

			public static string ButtonIgnore
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&Ignore");
				}
			}

			public static string ButtonYes
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&Yes");
				}
			}

			public static string ButtonNo
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "&No");
				}
			}
		}

		public static class OptionsDialog
		{
			public static string PlatformsChangedWarning
			{
				get
				{
					// Plain sentence with no placeholder. MessageNames.WarnOnPlatformsChanged
					// holds a short description of the same subject.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Note: any changes made to the platforms' list will take effect the next time ElveRa runs.");
				}
			}

			public static string NoPlatformsWarning
			{
				get
				{
					// No placeholder. MessageNames.WarnOnNoPlatformFilters holds a short
					// description of the same subject.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "No platforms were selected. Platform filter will be reset to include all platforms.");
				}
			}

			public static string TT_cbViewInstalledProductsOnly
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Check to list only installed products in the main window (otherwise, all VelteNor products will be listed).");
				}
			}

			public static string TT_btnAddDir
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Add a folder to the search list.");
				}
			}

			public static string TT_btnDelDir
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Remove current folder from the search list.");
				}
			}

			public static string TT_cbAutomaticallyCheckAvailableVersionsOnStartup
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Check to have ElveRa automatically check the availability of product updates when it starts.");
				}
			}

			public static string TT_cbShowUpdateLogWindowWhenUpdatingStarts
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Check to automatically show update log whenever a product is updated.");
				}
			}

			public static string TT_nudWebAccessTimeout
			{
				get
				{
					// Tooltip text only; the timeout value itself is not part of the string.
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Timeout used when accessing VelteNor web services. Increase this value if you have a slow connection and/or consistently receive timeout errors.");
				}
			}

			public static string TT_lnkReset
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Reset all options on this tab to defaults.");
				}
			}

			public static string TT_cbShowLegacyProducts
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Check to show the legacy products group in the main window, uncheck to hide it.");
				}
			}

			public static string TT_cbFontNames
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Font used in the main window.");
				}
			}

			public static string TT_nudFontSize
			{
				get
				{
					return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Main window font size.");
				}
			}

			/// <summary>
			/// Grid header holder with a single column; the colon is part of the text.
			/// </summary>
			public static class fgDirectories
			{
				public static string Col1
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Folders searched for VelteNor products:");
					}
				}
			}

			/// <summary>
			/// Two column headers: the message description in Col1 and the suppress flag in Col2.
			/// </summary>
			public static class fgWarnings
			{
				public static string Col1
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Warning messages that can be suppressed");
					}
				}

				public static string Col2
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Suppress");
					}
				}
			}

			/// <summary>
			/// Two column headers: the platform version in Col1 and the include flag in Col2.
			/// </summary>
			public static class fgPlatformFilters
			{
				public static string Col1
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Platform Version");
					}
				}

				public static string Col2
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Include");
					}
				}
			}
		}

		public static class DependenciesDialog
		{
			/// <summary>
			/// Three column headers for the dependency grid, in the order updated product, the
			/// product it depends on, then the dependent product.
			/// </summary>
			public static class gProducts
			{
				public static string Col1
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Updated product");
					}
				}

				public static string Col2
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Depends on product");
					}
				}

				public static string Col3
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Dependent product");
					}
				}
			}
		}

		public static class ProductPropsDialog
		{
			/// <summary>
			/// Holds one column header, reached through two levels of nesting below Strings.
			/// </summary>
			public static class fgProps
			{
				public static string Col1
				{
					get
					{
						return C1.C1Preview.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Name");
					}
				}
			}
		}
	}
}
