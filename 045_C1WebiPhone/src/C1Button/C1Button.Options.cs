namespace C1.Web.iPhone.C1Button
{
	/// <summary>
	/// Defines the type of a button.
	/// </summary>
	public enum C1ButtonType
	{
		/// <summary>
		/// Back button.
		/// </summary>
		Back = 0,
		/// <summary>
		/// Destructive button.
		/// </summary>
		Destructive = 1,
		/// <summary>
		/// Forward button.
		/// </summary>
		Forward = 2,
		/// <summary>
		/// Immediate button.
		/// </summary>
		Immediate = 3,
		/// <summary>
		/// Standard button.
		/// </summary>
		Standard = 4,
		/// <summary>
		/// Primary button.
		/// </summary>
		Primary = 5,
		/// <summary>
		/// Text-only button.
		/// </summary>
		TextOnly = 6,
	}

	/// <summary>
	/// Defines image alignment within a button (used only for buttons with background images).
	/// </summary>
	public enum ImagePosition
	{
		/// <summary>
		/// The image will appear on the left-hand side of the button (only if the button is 
		/// an <see cref="C1Button"/> button with background image).
		/// </summary>
		Left,
		/// <summary>
		/// Image will appear at the right-hand side of the button (only if the button is 
		/// an <see cref="C1Button"/> button with background image).
		/// </summary>
		Right
	}
}
