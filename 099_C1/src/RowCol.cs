using System; using C1.Win.C1FlexGrid.Util; namespace C1.Win.C1FlexGrid {

/// <summary>
/// Represents the method that will handle the AfterAddRow, BeforeRowColChange, AfterRowColChange, 
/// AfterSort, RowColChange, EnterCell, DoubleClick, SelChange,
/// and BeforeSelChange events of a C1FlexGrid control.
/// </summary>
public delegate void RowColEventHandler(object sender, RowColEventArgs e);
}
