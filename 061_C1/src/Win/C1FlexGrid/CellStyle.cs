using System.Windows.Forms;
using System.Drawing; 
using System.Drawing.Design;
using System.ComponentModel;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Describes "look-and-feel" of a cell.
	/// </summary>
	[TypeConverter("System.ComponentModel.ExpandableObjectConverter")]
	public class CellStyle
	{
		/// <summary>
		/// Style name.
		/// </summary>
		[
		Description("Style name."),
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public string Name
		{
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Cell background color.
		/// </summary>
		[
		Description("Cell background color."),
		Browsable(true), 
		RefreshProperties(RefreshProperties.Repaint)
		]
		public Color BackColor
		{
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Cell foreground color.
		/// </summary>
		[
		Description("Cell foreground color."),
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public Color ForeColor
		{
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Cell font.
		/// </summary>
		[
		Description("Cell font."),
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public Font Font
		{
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Gets or sets the spacing between cell content and its edges, in pixels.
		/// </summary>
		[
		Description("Gets or sets the spacing between cell content and its edges, in pixels."),
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		TypeConverter("System.ComponentModel.ExpandableObjectConverter")
		]
		public C1.Win.C1FlexGrid.Util.Margins Margins
		{
			// write-only (compact) property
			set {;}

		}

		/// <summary>
		/// Allow word wrapping within the cell.
		/// </summary>
		[
		Description("Allow word wrapping within the cell."),
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint),
		DefaultValue(typeof(bool), "false")
		]
		public bool WordWrap
		{
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Gets or sets the text alignment in the cell.
		/// </summary>
		[
		Description("Gets or sets the text alignment in the cell."),
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public TextAlignEnum TextAlign
		{
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Applies 3D effects to text.
		/// </summary>
		[
		Description("Applies 3D effects to text."),
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public TextEffectEnum TextEffect
		{
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Gets or sets the image alignment in the cell.
		/// </summary>
		[
		Description("Gets or sets the image alignment in the cell."),
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public ImageAlignEnum ImageAlign
		{
			// write-only (compact) property
			set {;}

		}

		/// <summary>
		/// Space between images and text in a cell, in pixels.
		/// </summary>
		[
		Description("Space between images and text in a cell, in pixels."),
		Browsable(true),
		RefreshProperties(RefreshProperties.Repaint),
		DefaultValue(typeof(int), "2")
		]
		public int ImageSpacing
		{
			// write-only (compact) property
			set {;}

		}

		/// <summary>
		/// Border drawn around the cell.
		/// </summary>
		[
		Description("Border drawn around the cell."),
		Browsable(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public CellBorder Border
		{

			// Only a getter exists, so a border cannot be replaced through this property, only
			// reached through the returned object.
			get 
			{
				// Always returns null, so callers chaining into Border members would throw
				// NullReferenceException.
				return null; 
			}

		}

		/// <summary>
		/// Returns flags that indicate which elements are defined by this style.
		/// </summary>
		[
		Description("Returns flags that indicate which elements are defined by this style."),
		Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		] 
		public StyleElementFlags DefinedElements
		{
			// write-only (compact) property
			set {;}
		}

		/// <summary>
		/// Clears the given style element.
		/// </summary>
		/// <param name="flags">Style elements to clear.</param>
		public void Clear(StyleElementFlags flags)
		{
		}

		/// <summary>
		/// Clears all style elements.
		/// </summary>
		public void Clear()
		{
		}

	}
}
