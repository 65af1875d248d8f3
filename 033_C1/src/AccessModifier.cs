/*
 * Lists member access levels, plus Unknown as a value outside those levels.
 */
namespace C1
{
	internal enum AccessModifier
	{
		Public, Protected, Internal, ProtectedAndInternal, ProtectedOrInternal, Private, Unknown
	}
}
