using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
	/// <summary>
	/// Provides methods for finding objects in the visual tree.
	/// </summary>
	public static class VTreeHelper
	{
		/// <summary>
		/// Find the first child of an object in the visual tree of the given type.
		/// </summary>
		/// <param name="reference">The object from which the search begins.</param>
		/// <param name="type">The object type to find.</param>
		/// <returns>The first occurrence of a child of the given type
		/// starting at the given reference object. NULL if not found.</returns>
		public static DependencyObject GetChildOfType(
			DependencyObject reference, Type type)
		{
			DependencyObject result = null;
			// Only the first child at each level is followed, so siblings are never searched, and
			// the reference itself is never tested.
			if (VisualTreeHelper.GetChildrenCount(reference) > 0)
			{
				result = VisualTreeHelper.GetChild(reference, 0);
				while (result != null)
				{
					if (type.IsAssignableFrom(result.GetType()))
					{
						return result;
					}
					else if (VisualTreeHelper.GetChildrenCount(result) <= 0)
					{
						// A leaf without a match ends the search with null.
						break;
					}
					result = VisualTreeHelper.GetChild(result, 0);
				}
			}
			return null;
		}

		/// <summary>
		/// Find all instances of a child of an object in the visual tree of the given type.
		/// </summary>
		/// <param name="reference">The object from which the search begins.</param>
		/// <param name="type">The type to find.</param>
		/// <param name="list">A reference to an out parameter containing all objects
		/// of the given type from the given reference.</param>
		public static void GetChildrenOfType(
			DependencyObject reference, Type type, ref IList<DependencyObject> list)
		{
			DependencyObject temp = null;
			// The list must already exist; matches are appended to whatever it holds.
			int nCount = VisualTreeHelper.GetChildrenCount(reference);
			for (int i = 0; i < nCount; i++)
			{
				temp = VisualTreeHelper.GetChild(reference, i);
				if (null != temp)
				{
					// A matching element is not searched further, so matches nested inside another
					// match are not added.
					if (type.IsAssignableFrom(temp.GetType()))
						list.Add(temp);
					else if (VisualTreeHelper.GetChildrenCount(temp) > 0)
						GetChildrenOfType(temp, type, ref list);
				}
			}
		}

		/// <summary>
		/// Find the first parent of an object in the visual tree of the given type.
		/// The search will not look outside the visual tree to find the parent.
		/// </summary>
		/// <param name="reference">The object from which the search begins.</param>
		/// <param name="type">The object type to find.</param>
		/// <returns>The first occurrence of a parent of the given type
		/// starting at the given reference object. NULL if not found.</returns>
		public static DependencyObject GetParentOfType(
			this DependencyObject reference, Type type)
		{
			return GetParentOfType(reference, type, null, false);
		}

		/// <summary>
		/// Find the first parent of an object in the visual tree of the given type.
		/// The search will not look outside the visual tree to find the parent.
		/// </summary>
		/// <param name="reference">The object from which the search begins.</param>
		/// <param name="type">The object type to find.</param>
		/// <param name="endObject">Do not look past this object for a parent of the given type.</param>
		/// <returns>The first occurrence of a parent of the given type
		/// starting at the given reference object. NULL if not found.</returns>
		public static DependencyObject GetParentOfType(
			this DependencyObject reference, Type type, DependencyObject endObject)
		{
			return GetParentOfType(reference, type, endObject, false);
		}

		/// <summary>
		/// Find the first parent of an object in the visual tree of the given type.
		/// The search can look outside the visual tree to find the parent.
		/// </summary>
		/// <param name="reference">The object from which the search begins.</param>
		/// <param name="type">The object type to find.</param>
		/// <param name="lookOutsideVisualTree">Look outside of the visual tree for
		/// the next parent. This will mimic the way resources are looked up.</param>
		/// <returns>The first occurrence of a parent of the given type
		/// starting at the given reference object. NULL if not found.</returns>
		public static DependencyObject GetParentOfType(
			this DependencyObject reference, Type type, bool lookOutsideVisualTree)
		{
			return GetParentOfType(reference, type, null, lookOutsideVisualTree);
		}

		/// <summary>
		/// Find the first parent of an object in the visual tree of the given type.
		/// The search can look outside the visual tree to find the parent.
		/// </summary>
		/// <param name="reference">The object from which the search begins.</param>
		/// <param name="type">The object type to find.</param>
		/// <param name="endObject">Do not look past this object for a parent of the given type.</param>
		/// <param name="lookOutsideVisualTree">Look outside of the visual tree for
		/// the next parent. This will mimic the way resources are looked up.</param>
		/// <returns>The first occurrence of a parent of the given type
		/// starting at the given reference object. NULL if not found.</returns>
		public static DependencyObject GetParentOfType(
			this DependencyObject reference, Type type, DependencyObject endObject, bool lookOutsideVisualTree)
		{
			// The reference itself is never tested; only its ancestors are.
			if (reference == null)
				return null;
			while (true)
			{
				DependencyObject parent = VisualTreeHelper.GetParent(reference);
				if (null == parent)
				{
					// With no visual parent, the logical Parent is used, so an element outside the
					// visual tree can still be walked upward.
					if (lookOutsideVisualTree)
					{
						if (reference is FrameworkElement)
						{
							parent = ((FrameworkElement)reference).Parent;
						}
					}
				}

				// Reaching endObject stops the search before endObject is tested, so it is never
				// returned; a null endObject sets no limit because a null parent returns first.
				if (null == parent || parent == endObject)
					return null;
				if (type.IsAssignableFrom(parent.GetType()))
				{
					return parent;
				}
				reference = parent;
			}
		}

		/// <summary>
		/// Search the visual tree for all objects that could be found in the given list
		/// of types.  Only one visual tree object will be returned.
		/// </summary>
		/// <param name="reference">The object from which the search begins.</param>
		/// <param name="types">List of types to look for.</param>
		/// <param name="endObject">Do not look past this object.</param>
		/// <returns>The first parent found of any type from the given list. NULL if
		/// no object of the given types is found.</returns>
		public static DependencyObject GetFirstParent(
			DependencyObject reference, IList<Type> types, DependencyObject endObject)
		{
			if (reference == null)
				return null;
			// Walks the visual tree only. The nearest ancestor matching any listed type is
			// returned, so the order of types does not affect the result.
			while (true)
			{
				DependencyObject parent = VisualTreeHelper.GetParent(reference);
				if (null == parent || parent == endObject)
					return null;
				Type parentType = parent.GetType();
				foreach (Type type in types)
				{
					if (type.IsAssignableFrom(parentType))
						return parent;
				}
				reference = parent;
			}
		}
	}
}
