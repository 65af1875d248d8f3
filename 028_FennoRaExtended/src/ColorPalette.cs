using System;
using System.Windows.Media;
using System.Collections.Generic;
using System.Collections;

namespace FennoRa.Extended
{
    /// <summary>
    /// Collection of ColorPaletteEntries
    /// </summary>
	public sealed class ColorPalette : IEnumerable<ColorPaletteEntry>
	{
		/// <summary>
		/// Entries keep insertion order, so an index into the palette stays stable until Clear is
		/// called.
		/// </summary>
		private List<ColorPaletteEntry> _entries;
		private string _themeName;

        /// <summary>
        /// Construct a new ColorPalette
        /// </summary>
        /// <param name="themeName">unique name for the palette</param>
		public ColorPalette( string themeName )
		{
			_entries = new List<ColorPaletteEntry>();
			_themeName = themeName;
		}

        /// <summary>
        /// get/set name of palette
        /// </summary>
		public string ThemeName
		{
            get
            {
                return _themeName;
            }
            set
            {
                _themeName = value;
            }
		}

        /// <summary>
        /// Indexer, to access one colorpalette entry
        /// </summary>
        /// <param name="index">index into ColorPalette</param>
        /// <returns>ColorPaletteEntry at index</returns>
		public ColorPaletteEntry this[int index]
		{
			get
			{
				// Throws ArgumentOutOfRangeException for an index below zero or at or past Count.
				return _entries[index];
			}
		}

        /// <summary>
        /// Count of entries in this ColorPalette
        /// </summary>
		public int Count
		{
			get 
			{ 
				return _entries.Count; 
			}
		}

        /// <summary>
        /// returns true of the colorpalette contains the requested color
        /// </summary>
        /// <param name="color">color to look for</param>
        /// <returns>true if the color is found</returns>
		public bool Contains(Color color)
		{
			for (int i = 0; i < _entries.Count; i++)
			{
				// Color.Equals compares all four channels, so a colour differing only in alpha
				// does not match.
				if (_entries[i].Color.Equals(color))
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// return the index of the first entry with the specified color
        /// </summary>
        /// <param name="color">color to look for</param>
        /// <returns>index of color or -1</returns>
		public int IndexOf(Color color)
		{
			// A linear scan; with duplicate colours only the lowest index is returned.
			for (int i = 0; i < _entries.Count; i++)
			{            
				if (_entries[i].Color.Equals(color))
				{
					return i;
				}
			}
			return -1;
		}

        /// <summary>
        /// Add a new entry in the ColorPalette
        /// </summary>
        /// <param name="color">color to add</param>
		public void Add(Color color)
		{
			_entries.Add(new ColorPaletteEntry(color));
		}
        /// <summary>
        /// Add a new entry in the ColorPalette
        /// </summary>
        /// <param name="color">color to add</param>
        /// <param name="colorName">name of the entry</param>
		public void Add(Color color, string colorName)
		{
			_entries.Add(new ColorPaletteEntry(color, colorName));
        }
        /// <summary>
        /// Add a new entry in the ColorPalette
        /// </summary>
        /// <param name="color">color to addcolor</param>
        /// <param name="colorName">name of the entry</param>
        /// <param name="description">description of the entry</param>
		public void Add(Color color, string colorName, string description)
		{
			_entries.Add(new ColorPaletteEntry(color, colorName, description));
		}


        /// <summary>
        /// Set an entry in the ColorPalette
        /// </summary>
        /// <param name="index">Index into ColorPalette</param>
        /// <param name="color">color to set ColorPalette entry</param>
        public void Set(int index, Color color)
        {
            // Set changes the existing entry object in place, so anyone holding that entry sees
            // the new colour.
            _entries[index].SetColor(color);
        }
        /// <summary>
        /// Set an entry in the ColorPalette
        /// </summary>
        /// <param name="index">Index into ColorPalette</param>
        /// <param name="color">color to set ColorPalette entry</param>
        /// <param name="colorName">name of the entry</param>
		public void Set(int index, Color color, string colorName)
		{
			// Leaves Description untouched, so a cloned palette keeps the description of the entry
			// it was cloned from.
			_entries[index].SetColor(color, colorName);
		}

        /// <summary>
        /// Clear all entries in ColorTable
        /// </summary>
		public void Clear()
		{
			// Clearing a palette returned by GetColorPalette empties the shared built-in instance
			// for every caller.
			_entries.Clear();
		}

        #region Cloning
        /// <summary>
        /// Clone this ColorTable, and create a new one 
        /// </summary>
        /// <param name="themeName">New theme name for clone</param>
        /// <returns>ColorPalette cloned from this one</returns>
        public ColorPalette Clone(string themeName)
        {
            // Each entry is rebuilt rather than shared, so a later Set on the clone cannot alter
            // the source palette.
            ColorPalette newColorPalette = new ColorPalette( themeName );

            foreach (ColorPaletteEntry entry in _entries)
            {
                newColorPalette._entries.Add( new ColorPaletteEntry(entry.Color, entry.ColorName, entry.Description) );
            }
            return newColorPalette;
        }
        #endregion

        #region Implementation built in color table
        /// <summary>
        /// Built lazily on first request and shared afterwards; GetColorPalette hands out these
        /// instances, not copies.
        /// </summary>
        private static Dictionary<Office2007ColorTheme, ColorPalette> _builtIns;

		/// <summary>
		/// Get a ColorTable with the specified color.
		/// </summary>
        /// <param name="colorPalette">
		/// Standard: the standard palette
		/// Highlight: the highlight palette
		/// Office: Colors specified in the Office2007 color theme specification
		/// GrayScale: Non Colors
		/// Apex: Colors specified in the Apex Office2007 color theme specification
		/// Aspect: Colors specified in the Aspect Office2007 color theme specification
		/// Civic: Colors specified in the Civic Office2007 color theme specification
		/// Concourse: Colors specified in the Concourse Office2007 color theme specification
		/// Equity: Colors specified in the Equity Office2007 color theme specification
		/// Flow: Colors specified in the Flow Office2007 color theme specification
		/// Foundry: Colors specified in the Foundry Office2007 color theme specification
		/// Median: Colors specified in the Median Office2007 color theme specification
		/// Metro: Colors specified in the Metro Office2007 color theme specification
		/// Module: Colors specified in the Module Office2007 color theme specification
		/// Opulent: Colors specified in the Opulent Office2007 color theme specification
		/// Oriel: Colors specified in the Oriel Office2007 color theme specification
		/// Origin: Colors specified in the Origin Office2007 color theme specification
		/// Paper: Colors specified in the Paper Office2007 color theme specification
		/// Solstice: Colors specified in the Solstice Office2007 color theme specification
		/// Technic: Colors specified in the Technic Office2007 color theme specification
		/// Trek: Colors specified in the Trek Office2007 color theme specification
		/// Urban: Colors specified in the Urban Office2007 color theme specification
		/// Verve: Colors specified in the Verve Office2007 color theme specification
		/// </param>
		/// <returns>ColorTable specified by the colorPalette argument</returns>
		public static ColorPalette GetColorPalette(Office2007ColorTheme colorPalette)
		{
			// ensure our table is initialized
			if (_builtIns == null)
			{
				// The null check is not guarded by a lock, so two threads arriving first could
				// each build the table.
				BuildThemeTable();
			}

			// Throws KeyNotFoundException for a theme value that BuildThemeTable never adds.
			return _builtIns[colorPalette];
		}

		// build the theme Color tables
		private static void BuildThemeTable()
		{
			// The dictionary is assigned before it is filled, so an exception part way through
			// leaves a partial table that is never rebuilt.
			_builtIns = new Dictionary<Office2007ColorTheme, ColorPalette>();

			ColorPalette Standard = new ColorPalette("Standard");
			_builtIns[Office2007ColorTheme.Standard] = Standard;
			Standard.Add(Rgb(0xc00000), "Dark Red");
			Standard.Add(Rgb(0xff0000), "Red");
			Standard.Add(Rgb(0xffc000), "Orange");
			Standard.Add(Rgb(0xffff00), "Yellow");
			Standard.Add(Rgb(0x92D050), "Light Green");
			Standard.Add(Rgb(0x00B050), "Green");
			Standard.Add(Rgb(0x00B0F0), "Light Blue");
			Standard.Add(Rgb(0x0070C0), "Blue");
			Standard.Add(Rgb(0x002060), "Dark Blue");
			Standard.Add(Rgb(0x7030A0), "Purple");

			ColorPalette Highlight = new ColorPalette("Highlight");
			_builtIns[Office2007ColorTheme.Highlight] = Highlight;
			Highlight.Add(Rgb(0xffff00), "Yellow");
			Highlight.Add(Rgb(0x00ff00), "Bright Green");
			Highlight.Add(Rgb(0xff00ff), "Pink");
			Highlight.Add(Rgb(0x0000ff), "Blue");
			Highlight.Add(Rgb(0xff0000), "Red");
			Highlight.Add(Rgb(0x008080), "Teal");
			Highlight.Add(Rgb(0x008000), "Green");
			Highlight.Add(Rgb(0x800080), "Violet");
			Highlight.Add(Rgb(0x808080), "Gray-50%");
			Highlight.Add(Rgb(0x000000), "Black");

			// Office is the template for GrayScale and Apex, so its ten entries and their order
			// fix the layout of every theme palette below.
			ColorPalette Office = new ColorPalette("Office");
			_builtIns[Office2007ColorTheme.Office] = Office;
			Office.Add(Rgb(0xffffff), "White", "Background 1");
			Office.Add(Rgb(0x000000), "Black", "Text 1");
			Office.Add(Rgb(0xeeece1), "Tan", "Background 2");
			Office.Add(Rgb(0x1f497d), "Dark Blue", "Text 2");
			Office.Add(Rgb(0x4f81bd), "Blue", "Accent 1");
			Office.Add(Rgb(0xc0504d), "Red", "Accent 2");
			Office.Add(Rgb(0x9bbb59), "Olive Green", "Accent 3");
			Office.Add(Rgb(0x8064a2), "Purple","Accent 4");
			Office.Add(Rgb(0x4bacc6), "Aqua", "Accent 5");
			Office.Add(Rgb(0xf79646), "Orange", "Accent 6");

			// Index 0 and 1 are not reset here, so GrayScale keeps White and Black from Office
			// together with their descriptions.
			ColorPalette GrayScale = Office.Clone("GrayScale");
			_builtIns[Office2007ColorTheme.GrayScale] = GrayScale;
			// Only indices 2 to 9 are replaced; each Set keeps the Office description at that
			// index, such as "Background 2" at 2.
			GrayScale.Set(2, Rgb(0xf8f8f8), "White");
			GrayScale.Set(3, Rgb(0x000000), "Black");
			GrayScale.Set(4, Rgb(0xdddddd), "Gray-25%");
			GrayScale.Set(5, Rgb(0xb2b2b2), "Gray-25%");
			GrayScale.Set(6, Rgb(0x969696), "Gray-50%");
			GrayScale.Set(7, Rgb(0x808080), "Gray-50%");
			GrayScale.Set(8, Rgb(0x5f5f5f), "Gray-80%");
			GrayScale.Set(9, Rgb(0x4d4d4d), "Gray-80%");

			// Apex overrides indices 2 to 9 and inherits entries 0 and 1 from Office.
			ColorPalette Apex = Office.Clone("Apex");
			_builtIns[Office2007ColorTheme.Apex] = Apex;
			Apex.Set(2, Rgb(0xC9C2D1), "Lavender");
			Apex.Set(3, Rgb(0x69676D), "Gray-50%");
			Apex.Set(4, Rgb(0xCEB966), "Tan");
			Apex.Set(5, Rgb(0x9CB084), "Olive Green");
			Apex.Set(6, Rgb(0x6BB1C9), "Aqua");
			Apex.Set(7, Rgb(0x6585CF), "Blue");
			Apex.Set(8, Rgb(0x7E6BC9), "Lavender");
			Apex.Set(9, Rgb(0xA379BB), "Lavender");

            // Cloned from Apex rather than Office; this only works because Apex is complete before
            // this line and every slot from 2 to 9 is overwritten.
            ColorPalette Aspect = Apex.Clone("Aspect");
			_builtIns[Office2007ColorTheme.Aspect] = Aspect;
			Aspect.Set(2, Rgb(0xE3DED1), "Tan");
			Aspect.Set(3, Rgb(0x323232), "Gray-80%");
			Aspect.Set(4, Rgb(0xF07F09), "Orange");
			Aspect.Set(5, Rgb(0x9F2936), "Red");
			Aspect.Set(6, Rgb(0x1B587C), "Dark Blue");
			Aspect.Set(7, Rgb(0x4E8542), "Dark Green");
			Aspect.Set(8, Rgb(0x604878), "Dark Purple");
			Aspect.Set(9, Rgb(0xC19859), "Tan");

            // Each theme below overwrites indices 2 to 9 of the Apex clone, so moving one of these
            // blocks above the Apex block would throw.
            ColorPalette Civic = Apex.Clone("Civic");
			_builtIns[Office2007ColorTheme.Civic] = Civic;
			Civic.Set(2, Rgb(0xC5D1D7), "Ice Blue");
			Civic.Set(3, Rgb(0x646b86), "Blue-Gray");
			Civic.Set(4, Rgb(0xD16349), "Red");
			Civic.Set(5, Rgb(0xCCB400), "Dark Yellow");
			Civic.Set(6, Rgb(0x8CADAE), "Teal");
			Civic.Set(7, Rgb(0x8C7B70), "Brown");
			Civic.Set(8, Rgb(0x8FB08C), "Green");
			Civic.Set(9, Rgb(0xD19049), "Orange");

            ColorPalette Concourse = Apex.Clone("Concourse");
			_builtIns[Office2007ColorTheme.Concourse] = Concourse;
			Concourse.Set(2, Rgb(0xDEF5FA), "Light Turquoise");
			Concourse.Set(3, Rgb(0x464646), "Gray-80%");
			Concourse.Set(4, Rgb(0x2DA2BF), "Turquoise");
			Concourse.Set(5, Rgb(0xDA1F28), "Red");
			Concourse.Set(6, Rgb(0xEB641B), "Orange");
			Concourse.Set(7, Rgb(0x39639D), "Blue");
			Concourse.Set(8, Rgb(0x474B78), "Indigo");
			Concourse.Set(9, Rgb(0x7D3C4A), "Dark Red");

            ColorPalette Equity = Apex.Clone("Equity");
			_builtIns[Office2007ColorTheme.Equity] = Equity;
			Equity.Set(2, Rgb(0xE9E5DC), "Tan");
			Equity.Set(3, Rgb(0x696464), "Gray-50%");
			Equity.Set(4, Rgb(0xD34817), "Orange");
			Equity.Set(5, Rgb(0x9B2D1F), "Dark Red");
			Equity.Set(6, Rgb(0xA28E6A), "Brown");
			Equity.Set(7, Rgb(0x956251), "Brown");
			Equity.Set(8, Rgb(0x918485), "Gray-50%");
			Equity.Set(9, Rgb(0x855D5D), "Brown");

            ColorPalette Flow = Apex.Clone("Flow");
			_builtIns[Office2007ColorTheme.Flow] = Flow;
			Flow.Set(2, Rgb(0xDBF5F9), "Light Turquoise");
			Flow.Set(3, Rgb(0x04617B), "Dark Teal");
			Flow.Set(4, Rgb(0x0F6FC6), "Blue");
			Flow.Set(5, Rgb(0x009DD9), "Turquoise");
			Flow.Set(6, Rgb(0x0BD0D9), "Turquoise");
			Flow.Set(7, Rgb(0x10CF9B), "Bright Green");
			Flow.Set(8, Rgb(0x7CCA62), "Green");
			Flow.Set(9, Rgb(0xA5C249), "Lime");

            ColorPalette Foundry = Apex.Clone("Foundry");
			_builtIns[Office2007ColorTheme.Foundry] = Foundry;
			Foundry.Set(2, Rgb(0xEAEBDE), "Tan");
			Foundry.Set(3, Rgb(0x676A55), "Olive Green");
			Foundry.Set(4, Rgb(0x72A376), "Green");
			Foundry.Set(5, Rgb(0xB0CCB0), "Light Green");
			Foundry.Set(6, Rgb(0xA8CDD7), "Sky Blue");
			Foundry.Set(7, Rgb(0xC0BEAF), "Tan");
			Foundry.Set(8, Rgb(0xCEC597), "Tan");
			Foundry.Set(9, Rgb(0xE8B7B7), "Rose");

            ColorPalette Median = Apex.Clone("Median");
			_builtIns[Office2007ColorTheme.Median] = Median;
			Median.Set(2, Rgb(0xEBDDC3), "Tan");
			Median.Set(3, Rgb(0x775F55), "Brown");
			Median.Set(4, Rgb(0x94B6D2), "Ice Blue");
			Median.Set(5, Rgb(0xDD8047), "Orange");
			Median.Set(6, Rgb(0xA5AB81), "Olive Green");
			Median.Set(7, Rgb(0xd8b25c), "Gold");
			Median.Set(8, Rgb(0x7BA79D), "Green");
			Median.Set(9, Rgb(0x968C8C), "Gray-50%");

            ColorPalette Metro = Apex.Clone("Metro");
			_builtIns[Office2007ColorTheme.Metro] = Metro;
			Metro.Set(2, Rgb(0xd6ecff), "Light Blue");
			Metro.Set(3, Rgb(0x4E5B6F), "Blue-Gray");
			Metro.Set(4, Rgb(0x7FD13B), "Green");
			Metro.Set(5, Rgb(0xEA157A), "Pink");
			Metro.Set(6, Rgb(0xFEB80A), "Gold");
			Metro.Set(7, Rgb(0x00ADDC), "Turquoise");
			Metro.Set(8, Rgb(0x738AC8), "Periwinkle");
			Metro.Set(9, Rgb(0x1AB39F), "Teal");

            ColorPalette Module = Apex.Clone("Module");
			_builtIns[Office2007ColorTheme.Module] = Module;
			Module.Set(2, Rgb(0xD4D4D6), "Gray-25%");
			Module.Set(3, Rgb(0x5a6378), "Blue-Gray");
			Module.Set(4, Rgb(0xf0ad00), "Gold");
			Module.Set(5, Rgb(0x60B5CC), "Aqua");
			Module.Set(6, Rgb(0xE66C7D), "Rose");
			Module.Set(7, Rgb(0x6BB76D), "Green");
			Module.Set(8, Rgb(0xE88651), "Orange");
			Module.Set(9, Rgb(0xC64847), "Red");

            ColorPalette Opulent = Apex.Clone("Opulent");
			_builtIns[Office2007ColorTheme.Opulent] = Opulent;
			Opulent.Set(2, Rgb(0xF4E7ED), "Lavender");
			Opulent.Set(3, Rgb(0xB13F9A), "Pink");
			Opulent.Set(4, Rgb(0xB83D68), "Pink");
			Opulent.Set(5, Rgb(0xAC66BB), "Purple");
			Opulent.Set(6, Rgb(0xDE6C36), "Orange");
			Opulent.Set(7, Rgb(0xF9B639), "Gold");
			Opulent.Set(8, Rgb(0xCF6DA4), "Pink");
			Opulent.Set(9, Rgb(0xFA8D3D), "Orange");

            ColorPalette Oriel = Apex.Clone("Oriel");
			_builtIns[Office2007ColorTheme.Oriel] = Oriel;
			Oriel.Set(2, Rgb(0xFFF39D), "Light Yellow");
			Oriel.Set(3, Rgb(0x575F6D), "Blue-Gray");
			Oriel.Set(4, Rgb(0xFE8637), "Orange");
			Oriel.Set(5, Rgb(0x7598D9), "Blue");
			Oriel.Set(6, Rgb(0xB32C16), "Red");
			Oriel.Set(7, Rgb(0xF5CD2D), "Gold");
			Oriel.Set(8, Rgb(0xAEBAD5), "Ice Blue");
			Oriel.Set(9, Rgb(0x777C84), "Gray-50%");

            ColorPalette Origin = Apex.Clone("Origin");
			_builtIns[Office2007ColorTheme.Origin] = Origin;
			Origin.Set(2, Rgb(0xDDE9EC), "Ice Blue");
			Origin.Set(3, Rgb(0x464653), "Indigo");
			Origin.Set(4, Rgb(0x727CA3), "Blue-Gray");
			Origin.Set(5, Rgb(0x9FB8CD), "Ice Blue");
			Origin.Set(6, Rgb(0xD2DA7A), "Lime");
			Origin.Set(7, Rgb(0xFADA7A), "Light Yellow");
			Origin.Set(8, Rgb(0xB88472), "Brown");
			Origin.Set(9, Rgb(0x8E736A), "Brown");

            ColorPalette Paper = Apex.Clone("Paper");
			_builtIns[Office2007ColorTheme.Paper] = Paper;
			Paper.Set(2, Rgb(0xFEFAC9), "Light Yellow");
			Paper.Set(3, Rgb(0x444D26), "Dark Green");
			Paper.Set(4, Rgb(0xA5B592), "Olive Green");
			Paper.Set(5, Rgb(0xF3A447), "Orange");
			Paper.Set(6, Rgb(0xE7BC29), "Gold");
			Paper.Set(7, Rgb(0xD092A7), "Lavender");
			Paper.Set(8, Rgb(0x9C85C0), "Lavender");
			Paper.Set(9, Rgb(0x809EC2), "Blue-Gray");

            ColorPalette Solstice = Apex.Clone("Solstice");
			_builtIns[Office2007ColorTheme.Solstice] = Solstice;
			Solstice.Set(2, Rgb(0xE7DEC9), "Tan");
			Solstice.Set(3, Rgb(0x4F271C), "Brown");
			Solstice.Set(4, Rgb(0x3891A7), "Aqua");
			Solstice.Set(5, Rgb(0xFEB80A), "Gold");
			Solstice.Set(6, Rgb(0xC32D2E), "Red");
			Solstice.Set(7, Rgb(0x84AA33), "Green");
			Solstice.Set(8, Rgb(0x964305), "Brown");
			Solstice.Set(9, Rgb(0x475A8D), "Indigo");

            ColorPalette Technic = Apex.Clone("Technic");
			_builtIns[Office2007ColorTheme.Technic] = Technic;
			Technic.Set(2, Rgb(0xD4D2D0), "Gray-25%");
			Technic.Set(3, Rgb(0x3B3B3B), "Gray-80%");
			Technic.Set(4, Rgb(0x6EA0B0), "Aqua");
			Technic.Set(5, Rgb(0xCCAF0A), "Gold");
			Technic.Set(6, Rgb(0x8D89A4), "Lavender");
			Technic.Set(7, Rgb(0x748560), "Olive Green");
			Technic.Set(8, Rgb(0x9E9273), "Brown");
			Technic.Set(9, Rgb(0x7E848D), "Gray-50%");

            ColorPalette Trek= Apex.Clone("Trek");
			_builtIns[Office2007ColorTheme.Trek] = Trek;
			Trek.Set(2, Rgb(0xFBEEC9), "Light Yellow");
			Trek.Set(3, Rgb(0x4E3B30), "Brown");
			Trek.Set(4, Rgb(0xF0A22E), "Orange");
			Trek.Set(5, Rgb(0xA5644E), "Brown");
			Trek.Set(6, Rgb(0xB58B80), "Brown");
			Trek.Set(7, Rgb(0xC3986D), "Brown");
			Trek.Set(8, Rgb(0xA19574), "Brown");
			Trek.Set(9, Rgb(0xC17529), "Orange");

            ColorPalette Urban = Apex.Clone("Urban");
			_builtIns[Office2007ColorTheme.Urban] = Urban;
			Urban.Set(2, Rgb(0xDEDEDE), "Gray-25%");
			Urban.Set(3, Rgb(0x424456), "Blue-Gray");
			Urban.Set(4, Rgb(0x53548A), "Indigo");
			Urban.Set(5, Rgb(0x438086), "Teal");
			Urban.Set(6, Rgb(0xA04DA3), "Purple");
			Urban.Set(7, Rgb(0xC4652D), "Orange");
			Urban.Set(8, Rgb(0x8B5D3D), "Brown");
			Urban.Set(9, Rgb(0x5C92B5), "Blue-Gray");

            ColorPalette Verve = Apex.Clone("Verve");
			_builtIns[Office2007ColorTheme.Verve] = Verve;
			Verve.Set(2, Rgb(0xd2d2d2), "Gray-25%");
			Verve.Set(3, Rgb(0x666666), "Gray-50%");
			Verve.Set(4, Rgb(0xFF388C), "Pink");
			Verve.Set(5, Rgb(0xE40059), "Pink");
			Verve.Set(6, Rgb(0x9C007F), "Plum");
			Verve.Set(7, Rgb(0x68007F), "Dark Purple");
			Verve.Set(8, Rgb(0x005BD3), "Blue");
			Verve.Set(9, Rgb(0x00349E), "Dark Blue");
		}

		/// <summary>
		/// Takes a 0xRRGGBB value and always returns an opaque colour; any bits above the low 24
		/// are dropped.
		/// </summary>
		private static Color Rgb(int rgb)
		{
			// For example 0x1f497d gives r = 0x1f, g = 0x49, b = 0x7d, which is
			// Color.FromArgb(0xff, 0x1f, 0x49, 0x7d).
			byte r = (byte)((rgb & 0xff0000) >> 16);
			byte g = (byte)((rgb & 0x00ff00) >> 8);
			byte b = (byte)(rgb & 0x000000ff);
			return Color.FromArgb(0xff, r, g, b);
		}
		#endregion



        #region Implementation of IEnumerable
        /// <summary>
        /// Returns the list's own enumerator, so changing the palette while enumerating it throws
        /// InvalidOperationException.
        /// </summary>
        System.Collections.Generic.IEnumerator<ColorPaletteEntry> System.Collections.Generic.IEnumerable<ColorPaletteEntry>.GetEnumerator()
        {
            return this._entries.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this._entries.GetEnumerator();
        }
        #endregion

	}
}
