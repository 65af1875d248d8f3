using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Runtime.CompilerServices;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Specifies visual content that is specific to a column in a table.
    /// </summary>
    public class C1TableColumn
    {
        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        public C1Length Width { get; set; }
        /// <summary>
        /// Gets or sets the background.
        /// </summary>
        public Brush Background { get; set; }


    }
}
