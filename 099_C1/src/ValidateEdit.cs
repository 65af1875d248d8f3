using System; using C1.Win.C1FlexGrid.Util; namespace C1.Win.C1FlexGrid {

/// <summary>
/// Represents the method that will handle the BeforeEdit and AfterEdit event of a C1FlexGrid control.
/// </summary>
public delegate void ValidateEditEventHandler(
	object sender, 
	ValidateEditEventArgs e);
}
