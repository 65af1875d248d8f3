using System.Windows.Media;

namespace FennoRa.Extended
{
    /// <summary>
    /// Represents an 'named' entry in a ColorPalette
    /// </summary>
	public class ColorPaletteEntry 
	{	
		private Color _color;
		private string _colorName;
		private string _description;

        /// <summary>
        /// Contruct a new one
        /// </summary>
        /// <param name="color">base Color</param>
		internal ColorPaletteEntry(Color color)
		{			
			_color = color;
			// With no name given, the name comes from Color.ToString, which makes it a hex string
			// and not a friendly name.
			_colorName = _color.ToString();
			_description = string.Empty;
			
		}
        /// <summary>
        /// Contruct a new one
        /// </summary>
        /// <param name="color">base Color</param>
        /// <param name="colorName">name of the entry</param>
		internal ColorPaletteEntry(Color color, string colorName)
            : this( color, colorName, string.Empty )
		{            
		}
        /// <summary>
        /// Contruct a new one
        /// </summary>
        /// <param name="color">base Color</param>
        /// <param name="colorName">name of the entry</param>
        /// <param name="description">description of the entry</param>
		internal ColorPaletteEntry(Color color, string colorName, string description)
		{
			_color = color;			
			_colorName = colorName;
            // The description may be null here; only the single-argument constructor assigns
            // string.Empty.
            _description = description;
		}

        /// <summary>
        /// the color of this instance
        /// </summary>
		public Color Color
		{			
			get
            {
                return _color;
            }
		}
        /// <summary>
        /// the name of this instance
        /// </summary>
		public string ColorName
		{
			get 
            {
                return _colorName;
            }
		}
        /// <summary>
        /// the description of this instance
        /// </summary>
		public string Description
		{
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
		}

        /// <summary>
        /// Set the values of this ColorTableEntry
        /// </summary>
        /// <param name="color">Color value of this instance</param>
        public void SetColor(Color color)
        {
            _color = color;
            // Overwrites any friendly name with the Color.ToString text, while the description
            // stays as it was.
            _colorName = _color.ToString();
        }
        /// <summary>
        /// Set the values of this ColorTableEntry
        /// </summary>
        /// <param name="color">Color value of this instance</param>
        /// <param name="colorName">Name of the Color</param>
        public void SetColor(Color color, string colorName)
        {
            _color = color;
            // Leaves Description unchanged, which is why cloned theme entries keep the Office slot
            // descriptions.
            _colorName = colorName;
        } 
    }
}
