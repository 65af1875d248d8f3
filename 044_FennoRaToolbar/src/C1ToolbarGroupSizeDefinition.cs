using System.Collections.ObjectModel;
using System.Windows.Markup;
namespace FennoRa.Toolbar
{
	/// <summary>
	/// Represents a set of controls in a toolbar group.
	/// </summary>
	[ContentProperty("ControlSizes")]
	public class C1ToolbarGroupSizeDefinition 
	{
		/// <summary>
		/// Creates new instance of the <see cref="C1ToolbarGroupSizeDefinition"/> class by default.
		/// </summary>
		public C1ToolbarGroupSizeDefinition()
		{
			// Each definition gets its own empty collection, so items added in XAML as content go
			// into it without an explicit collection element.
			ControlSizes = new Collection<C1ToolbarControlSize>();
		}

		/// <summary>
		/// Gets or sets a collection of the control sizes.
		/// </summary>
		public Collection<C1ToolbarControlSize> ControlSizes { get; set; }


	}
}
