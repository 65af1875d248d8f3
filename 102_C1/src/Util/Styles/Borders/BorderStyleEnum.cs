namespace C1.Util.Styles.Borders
{
	/// <summary>
	/// The kinds of border that AnyBorder.Create builds.
	/// </summary>
	public enum BorderStyleEnum
	{
		None = 0,
		Empty = 1,
		Solid = 2,
		Raised = 3,
		Inset = 4,
		RaisedBevel = 5,
		InsetBevel = 6,
		Groove = 7,
		Fillet = 8,
		Double = 9,
		Dashed = 10,
		NotSet = 11
	}
}
