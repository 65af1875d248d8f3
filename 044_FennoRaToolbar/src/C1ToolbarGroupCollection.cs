namespace FennoRa.Toolbar
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// This class represents a collection of <see cref="C1ToolbarGroup"/>.
    /// </summary>
    public class C1ToolbarGroupCollection : ObservableCollection<C1ToolbarGroup>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ToolbarGroupCollection"/> class.
        /// </summary>
        internal C1ToolbarGroupCollection()
        {
        }
    }
}
