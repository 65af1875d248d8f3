namespace System.Drawing
{
	/// <summary>
	/// Specifies how to trim characters from a string that does not fit.
	/// </summary>
	public enum StringTrimming
	{
		/// <summary>
		/// This declares the type inside System.Drawing, so code compiled with it uses these
		/// members under that framework name.
		/// </summary>
		Character			= 0,
		EllipsisCharacter	= 1,
		EllipsisPath		= 2,
		EllipsisWord		= 3,
		None				= 4,
		Word				= 5
	}
}

namespace System.Windows.Forms
{
	/// <summary>
	/// Specifies the style of a three-dimensional border.
	/// </summary>
	internal enum Border3DStyle
	{
		/// <summary>
		/// Members are declared under System.Windows.Forms; DrawBorder3D in Win32 handles every one
		/// of them.
		/// </summary>
		Bump		= 0,
		Etched		= 1,
		Flat		= 2,
		Raised		= 3,
		RaisedInner	= 4,
		RaisedOuter	= 5,
		Sunken		= 6,
		SunkenInner	= 7,
		SunkenOuter	= 8
	}

	/// <summary>
	/// Specifies the appearance of a button.
	/// </summary>
	public enum ButtonState
	{
		Flat		= 0,
		Normal		= 1
	}
}
