using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Handlers;
using C1.Web.iPhone.Localization;

namespace C1.Web.iPhone.C1CoverFlow
{
	/// <summary>
	/// C1CoverFlow serializer
	/// </summary>
	public class C1CoverFlowSerializer : C1BaseSerializer<C1CoverFlow, C1Cover, C1CoverFlow>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:C1.Web.iPhone.C1CoverFlow.C1CoverFlowSerializer"/> class.
		/// </summary>
		/// <param name="objectToSerialize">Target <see cref="C1CoverFlow"/> for layout serialization.</param>
		/// <param name="ownerCoverFlow">Owner <see cref="C1CoverFlow"/>.</param>
		public C1CoverFlowSerializer(object objectToSerialize, C1CoverFlow ownerCoverFlow)
			: base(objectToSerialize, ownerCoverFlow)
		{
		}

		/// <summary>
		/// Adds the specified item to the specified collection.
		/// </summary>
		/// <param name="collection">The collection instance.</param>
		/// <param name="item">Item.</param>
		/// <returns>
		/// True if item has been added to collection.
		/// </returns>
		protected override bool OnAddItem(object collection, object item)
		{
			if (collection is C1CoverCollection)
			{
				((C1CoverCollection)collection).Add((C1Cover)item);
				return true;
			}
			return base.OnAddItem(collection, item);

		}

		/// <summary>
		/// Clears the items in the specified collection.
		/// </summary>
		/// <param name="collection">The collection instance.</param>
		/// <returns>
		/// True if working collection has been cleared.
		/// </returns>
		protected override bool OnClearItems(object collection)
		{
			if (collection is C1CoverCollection)
			{
				((C1CoverCollection)collection).Clear();
				return true;
			}
			return base.OnClearItems(collection);
		}
	}
}
