/*
 * Kinds of ribbon element; None is zero, the enum's default value.
 */
namespace C1.Win.C1Ribbon.Design
{
	internal enum RibbonElementKind
	{
		None,
		Button,
		Gallery,
		Menu,
		Group,
		Tab,
		Label,
		Separator
	}
}
