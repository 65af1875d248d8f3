namespace C1.Web.iPhone.Design.UITypeEditors
{
	/// <summary>
	/// Where a visual style comes from: the assembly or the visual style folder.
	/// </summary>
	internal enum VisualStylesLVItemType
	{
		Internal,
		External
	}

	/// <summary>
	/// An entry of the visual style list: the text shown and the style's name.
	/// </summary>
	internal class VisualStyleItem
	{
		internal readonly string text;
		internal readonly string classValue;
		internal readonly VisualStylesLVItemType type;

		internal VisualStyleItem(string text, string classValue, VisualStylesLVItemType type)
		{
			this.text = text;
			this.classValue = classValue;
			this.type = type;
		}

		public override string ToString()
		{
			return text;
		}
	}
}
