using System;
using System.Xml.Serialization;

namespace LorvoVik
{
	/// <summary>
	/// A filter of the product list, shown in the filter combo by its name and kept in the options
	/// as the last one chosen. Two filters are equal when they are of one kind and match the same
	/// products, so a filter read back from the options finds its item in the combo.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(ProductFilterAll))]
	[XmlInclude(typeof(ProductFilterPlatform))]
	[XmlInclude(typeof(ProductFilterUpdateable))]
	[XmlInclude(typeof(ProductFilterInstalled))]
	public abstract class ProductFilterBase
	{
		protected abstract string GetFilterName();

		/// <summary>
		/// Gets the words put into the "Check All ... Products" and "Update All ... Products" menu items.
		/// </summary>
		public abstract string GetMenuName();

		protected abstract int GetHash();

		public abstract bool Match(Product p);

		public abstract bool IsMatchAll { get; }

		public override string ToString()
		{
			return GetFilterName();
		}

		public override bool Equals(object obj)
		{
			ProductFilterBase other = obj as ProductFilterBase;
			return other != null && other.GetType() == GetType() && other.GetHash() == GetHash();
		}

		public override int GetHashCode()
		{
			return GetHash();
		}
	}
}
