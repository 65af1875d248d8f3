using System; using C1.Win.C1FlexGrid.Util; namespace C1.Win.C1FlexGrid {
using System.Drawing;

/// <summary>
/// Interface implemented by the cell editors of a C1FlexGrid control.
/// </summary>
internal interface IGridEditor
{
	/// <summary>
	/// Two ways to start editing: by mouse, with the point and a double-click flag, or by a typed
	/// key.
	/// </summary>
	void StartEditing(int row, int col, Point pt, bool dblClick);
	void StartEditing(int row, int col, char key);
	void UpdatePosition();
	/// <summary>
	/// Called before GetContent, to decide whether the edited value can be committed.
	/// </summary>
	bool IsValid();
	object GetContent();
}
}
