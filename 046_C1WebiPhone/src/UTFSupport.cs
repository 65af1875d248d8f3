using System;

namespace C1.Web.iPhone
{
	/// <summary>
	/// Carries markup through the client state and the day templates: UTF-8, percent-encoded
	/// as the client's encodeURIComponent does, so the client decodes it with
	/// decodeURIComponent.
	/// </summary>
	public static class UTFSupport
	{
		public static string EncodeString(string value)
		{
			return string.IsNullOrEmpty(value) ? "" : Uri.EscapeDataString(value);
		}

		public static string DecodeString(string value)
		{
			return string.IsNullOrEmpty(value) ? "" : Uri.UnescapeDataString(value);
		}
	}

	/// <summary>
	/// A style sheet link that the theme helper adds to the page header; it remembers the
	/// control (or id) it was registered for.
	/// </summary>
	public class C1StyleSheet : System.Web.UI.HtmlControls.HtmlLink
	{
		/// <summary>
		/// Gets or sets the id of the control (or style) the link was registered for.
		/// </summary>
		public string LinkRefID { get; set; }
	}
}
