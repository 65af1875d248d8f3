using System; using C1.Win.C1FlexGrid.Util; namespace C1.Win.C1FlexGrid {
using C1.Win.C1FlexGrid.Util.Styles;

/// <summary>
/// Represents the method that will handle the BeforeMouseDown event of a C1FlexGrid control.
/// </summary>
public delegate void BeforeMouseDownEventHandler(
	object sender, 
	BeforeMouseDownEventArgs e);
}
