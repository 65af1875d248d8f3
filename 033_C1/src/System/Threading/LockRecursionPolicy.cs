/*
 * Whether a lock lets its holding thread acquire it again.
 */
namespace System.Threading
{
	internal enum LockRecursionPolicy
	{
		NoRecursion,
		SupportsRecursion
	}
}
