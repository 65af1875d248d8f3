using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;

namespace C1.Web.iPhone
{
	/// <summary>
	/// Used to extend CLIENT properties with the JSON serialization and JSON value rendering mechanisms.
	/// </summary>
	public interface IJsonSerializable
	{
		/// <summary>
		/// When implemented returns hidden field client ID.
		/// </summary>
		string DataFieldClientId { get; }

		/// <summary>
		/// When implemented allows to render JSON data related to the extending property to the page.
		/// </summary>
		/// <param name="writer">Representing the HtmlTextWriter for rendering JSON values to the page.</param>
		void RenderJsonDataField(HtmlTextWriter writer);
	}

	/// <summary>
	/// Instructs JSON serialization to omit empty object.
	/// </summary>
	/// <remarks>This interface will be taken into account by C1's SerializationUtil class 
	/// when HideEmptyObjects set to <b>true</b>.</remarks>
	public interface IJsonEmptiable
	{
		/// <summary>
		/// When true, JSON serialization may drop the object if empty objects are hidden.
		/// </summary>
		bool IsEmpty { get; }
	}

	/// <summary>
	/// Provides methods for saving and loading the control layout.
	/// </summary>
	public interface IC1Serializable
	{
		/// <summary>
		/// Saves the layout to the specified file.
		/// </summary>
		void SaveLayout(string filename);

		/// <summary>
		/// Saves the layout to the specified stream.
		/// </summary>
		void SaveLayout(Stream stream);

		/// <summary>
		/// Loads the layout from the specified file.
		/// </summary>
		void LoadLayout(string filename);

		/// <summary>
		/// Loads the layout from the specified stream.
		/// </summary>
		void LoadLayout(Stream stream);

		/// <summary>
		/// Loads the specified layout types from the specified file.
		/// </summary>
		void LoadLayout(string filename, LayoutType layoutTypes);

		/// <summary>
		/// Loads the specified layout types from the specified stream.
		/// </summary>
		void LoadLayout(Stream stream, LayoutType layoutTypes);
	}

	/// <summary>
	/// Provides visual style support for the controls.
	/// </summary>
	public interface IC1ThemeSupport
	{
		/// <summary>
		/// Gets the names of the embedded visual styles.
		/// </summary>
		string[] EmbeddedVisualStyles { get; }

		/// <summary>
		/// Gets or sets a value indicating whether embedded visual styles are used.
		/// </summary>
		bool UseEmbeddedVisualStyles { get; set; }

		/// <summary>
		/// Gets or sets the name of the visual style.
		/// </summary>
		string VisualStyle { get; set; }

		/// <summary>
		/// Gets or sets the path to the folder containing the visual styles.
		/// </summary>
		string VisualStylePath { get; set; }

		/// <summary>
		/// Gets the format of the embedded resource names.
		/// </summary>
		string ResourceNameFormatInternal { get; }

		/// <summary>
		/// Registers the style sheets used at run time.
		/// </summary>
		void RegisterRunTimeStyleSheets();

		/// <summary>
		/// Renders the style sheets used at design time.
		/// </summary>
		void RenderDesignTimeStyleSheets(HtmlTextWriter writer);

		/// <summary>
		/// Called when the visual style changes.
		/// </summary>
		void OnVisualStyleChanged();

		/// <summary>
		/// Gets or sets a value indicating whether client scripts are included on the page.
		/// </summary>
		bool IncludeScripts { get; set; }
	}

	/// <summary>
	/// Provides access to the component that owns a child control.
	/// </summary>
	internal interface C1ITypedOwner
	{
		/// <summary>
		/// Lets a child control report the component it belongs to; the navigation bar buttons
		/// return their view port.
		/// </summary>
		IComponent GetOwner();
	}

	/// <summary>
	/// Internal marker for whether a state is enabled.
	/// </summary>
	internal interface IStateProvider
	{
		bool IsEnabled { get; }
	}

	/// <summary>
	/// Values are fixed at 0, 1 and 2; None is the default value.
	/// </summary>
	internal enum InternalState
	{
		None = 0,
		First = 1,
		Second = 2,
	}

	/// <summary>
	/// Each member is a distinct bit, so values combine with bitwise OR; e.g. Flag1 | Flag3 = 5.
	/// </summary>
	[Flags]
	internal enum InternalFlags
	{
		/// <summary>
		/// Zero means no flags; testing (x &amp; None) != 0 is never true, so compare with None
		/// directly.
		/// </summary>
		None = 0,
		Flag1 = 1,
		Flag2 = 2,
		Flag3 = 4,
		Flag4 = 8,
		Flag5 = 16,
		Flag6 = 32,
		Flag7 = 64,
		Flag8 = 128,
	}

	/// <summary>
	/// Defines the type of layout information to handle. Used with LoadLayout, SaveLayout method.
	/// </summary>
	[Flags]
	public enum LayoutType
	{
		/// <summary>
		/// Does not load or save any layout information. 
		/// </summary>
		None = 0x0,
		/// <summary>
		/// Loads or saves layout information that is related to the visual aspects of the C1 components.
		/// </summary>
		Appearance = 0x1,
		/// <summary>
		/// Loads or saves layout information that is related to the C1 components behavior.
		/// </summary>
		Behavior = 0x2,
		/// <summary>
		/// Loads or saves layout information that is related to the miscellaneous aspects of the C1 components, 
		/// such as polling interval value or text output format setting.
		/// </summary>
		Misc = 0x4,
		/// <summary>
		/// Load or save layout information that is related to the C1 components styles.
		/// </summary>
		Styles = 0x8,
		/// <summary>
		/// Load or save layout information that is related to the size of the C1 components.
		/// </summary>
		Sizes = 0x10,
		/// <summary>
		/// Performs what just <b>Behavior</b> and <b>Sizes</b> option does.
		/// </summary>
		Accessibility = LayoutType.Behavior | LayoutType.Sizes,
		/// <summary>
		/// Loads or saves layout information that is related to the visual aspects, behavior, and miscellaneous settings of the C1 components.
		/// </summary>
		All = Appearance | Behavior | Misc | Styles | Sizes
	}

	/// <summary>
	/// Provides the interface for the <see cref="C1.Web.iPhone.C1ViewPort.C1ViewPort"/> for setting up the <see cref="System.Web.UI.StyleSheetRuleCollection"/>
	/// that should be added to the HTML markup.
	/// </summary>
	/// <remarks>Thanks to this interface, an extender could communicate with it's master control
	/// and provide specific URLs that could be rendered to the final application markup.</remarks>
	public interface IWebApplicationMasterControl : System.Web.UI.IUrlResolutionService
	{
		/// <summary>
		/// Gets or sets Home Screen image URL applied to the web application. The image will be used for rendering 
		/// the &lt;link rel="apple-touch-icon" href="/web_app/icon.png" /&gt; tag to the final markup.
		/// </summary>
		/// <remarks>Used for making web applications Home Screen capable.</remarks>
		string HomeScreenImageUrl { get; set; }
		
		/// <summary>
		/// Gets or sets Splash Screen image URL which will be applied to the web application.
		/// The image will be used for rendering the &lt;link rel="apple-touch-startup-image" href="/startup.png" /&gt; tag
		/// to the final markup.
		/// Image must be 320x460 pixels. Vertical orientation only.
		/// </summary>
		/// <remarks>Used for making web applications Home Screen capable.</remarks>
		string StartupImageUrl { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether web application should be FullScreen Capable.
		/// </summary>
		/// <remarks>Used for making web applications Home Screen capable.</remarks>
		bool FullScreenCapable { get; set; }
		
		/// <summary>
		/// Gets or sets visual style of the status bar. Values:
		/// StatusBarStyle.Standard (no option meta tag in rendered HTML output),
		/// StatusBarStyle.Black
		/// </summary>
		/// <remarks>Used for making web applications Home Screen capable.</remarks>
		StatusBarStyle StatusBarStyle { get; set; }
	}	

	/// <summary>
	/// Specifies the layout of an image, the constraints on its movement, and the way it is aligned with the text.
	/// </summary>
	public enum TextImageRelation
	{
		/// <summary>
		/// The image is before the text and is not constrained to the maximum size for its cell.
		/// At runtime, the image is vertically adjusted to be centered in the cell.
		/// The text flows to the right or left of the image.
		/// </summary>
		ImageBeforeText,
		
		/// <summary>
		/// The text is before the image and is not constrained to the maximum size for its cell. 
		/// </summary>
		TextBeforeImage,
		
		/// <summary>
		/// The image is above the text and is centered in its cell horizontally. 
		/// </summary>
		ImageAboveText,
		
		/// <summary>
		/// The text is above the image and is centered in its cell horizontally.
		/// </summary>
		TextAboveImage,
	}

	/// <summary>
	/// Defines the status bar style. Since iPhone, iPod touch Web applications are running always in
	/// fullscreen mode, there must be always present a status bar which shows time, battery level 
	/// and other info.
	/// </summary>
	/// <remarks>Used for making web applications Home Screen capable.</remarks>
	public enum StatusBarStyle
	{
		/// <summary>
		/// The status bar will be default, no meta-option tag will be rendered to the final markup.
		/// </summary>
		Standard,
		/// <summary>
		/// The status bar will be of black color, the proper meta tag 
		/// &lt;meta name="apple-touch-fullscreen" content="black"&gt; will be rendered to the final markup.
		/// </summary>
		Black
	}
}
