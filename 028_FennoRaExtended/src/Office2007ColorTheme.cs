using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Extended
{
	/// <summary>
	/// Defines an office 2007 color theme.
	/// </summary>
	public enum Office2007ColorTheme
	{
		/// <summary>
		/// Specifies the Ofiice2007 standard theme.
		/// </summary>
		Standard,
		/// <summary>
		/// Specifies the Ofiice2007 highlight theme.
		/// </summary>
		Highlight,
		/// <summary>
		/// Specifies the Office theme.
		/// </summary>
		Office,
		/// <summary>
		/// Specifies the Ofiice2007 grayscale  theme.
		/// </summary>
		GrayScale,
		/// <summary>
		/// Specifies the Ofiice2007 Apex theme.
		/// </summary>
		Apex,
		/// <summary>
		/// Specifies the Ofiice2007 Apect theme.
		/// </summary>
		Aspect,
		/// <summary>
		/// Specifies the Ofiice2007 Civic theme.
		/// </summary>
		Civic,
		/// <summary>
		/// Specifies the Ofiice2007 Concourse theme.
		/// </summary>
		Concourse,
		/// <summary>
		/// Specifies the Ofiice2007 Equity theme.
		/// </summary>
		Equity,
		/// <summary>
		/// Specifies the Ofiice2007 Flow theme.
		/// </summary>
		Flow,
		/// <summary>
		/// Specifies the Ofiice2007 Foundry theme.
		/// </summary>
		Foundry,
		/// <summary>
		/// Specifies the Ofiice2007 Median theme.
		/// </summary>
		Median,
		/// <summary>
		/// Specifies the Ofiice2007 Metro theme.
		/// </summary>
		Metro,
		/// <summary>
		/// Specifies the Ofiice2007 Module theme.
		/// </summary>
		Module,
		/// <summary>
		/// Specifies the Ofiice2007 Opulent theme.
		/// </summary>
		Opulent,
		/// <summary>
		/// Specifies the Ofiice2007 Oriel theme.
		/// </summary>
		Oriel,
		/// <summary>
		/// Specifies the Ofiice2007 Origin theme.
		/// </summary>
		Origin,
		/// <summary>
		/// Specifies the Ofiice2007 Paper theme.
		/// </summary>
		Paper,
		/// <summary>
		/// Specifies the Ofiice2007 Solstice theme.
		/// </summary>
		Solstice,
		/// <summary>
		/// Specifies the Ofiice2007 Technic theme.
		/// </summary>
		Technic,
		/// <summary>
		/// Specifies the Ofiice2007 Trek theme.
		/// </summary>
		Trek,
		/// <summary>
		/// Specifies the Ofiice2007 Urban theme.
		/// </summary>
		Urban,
		/// <summary>
		/// Specifies the Ofiice2007 Verve theme.
		/// </summary>
		Verve,
	}
}
