using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace C1.Design
{
    /// <summary>
    /// Empty editor control.
    /// </summary>
    public partial class EmptyEditorControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the EmptyEditorControl class.
        /// </summary>
        public EmptyEditorControl()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
