/*
 * Extends C1BaseSerializer so that layout loading can add to and clear the collection types
 * C1LaunchPad uses: ToolbarItems, the item lists of pages, and the page list. Each hook tests the
 * collection's runtime type, performs the operation and returns true. Any other collection type
 * falls through to the base handling. C1LaunchPad's SaveLayout and LoadLayout create a new
 * serializer per call, passing the pad itself.
 */
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms.Design;

namespace C1.Web.iPhone.C1LaunchPad
{
	/// <summary>
	/// Serializes the C1LaunchPad layout to and from XML.
	/// </summary>
	public class C1LaunchPadSerializer : C1BaseSerializer<C1LaunchPad, C1LaunchPadItem, C1LaunchPad>
	{
		/// <summary>
		/// Initializes a new instance of the C1LaunchPadSerializer class.
		/// </summary>
		public C1LaunchPadSerializer(object obj)
						: base(obj)
		{
		}

		/// <summary>
		///	Overridden to handle C1LaunchPadItemCollection, Collection&lt;C1LaunchPadItem&gt; and Collection&lt;C1LaunchPage&gt; cases.
		/// </summary>
		protected override bool OnAddItem(object collection, object item)
		{
			// Going through the collection's own Add gives the item its owner pad, which a plain
			// list insert would not do.
			if(collection is C1LaunchPadItemCollection)
			{
				((C1LaunchPadItemCollection)collection).Add((C1LaunchPadItem)item);
				return true;
			}
			if(collection is System.Collections.ObjectModel.Collection<C1LaunchPadItem>)
			{
				((System.Collections.ObjectModel.Collection<C1LaunchPadItem>)collection).Add((C1LaunchPadItem)item);
				return true;
			}
            if (collection is System.Collections.ObjectModel.Collection<C1LaunchPage>)
            {
                ((System.Collections.ObjectModel.Collection<C1LaunchPage>)collection).Add((C1LaunchPage)item);
                return true;
            }
            return base.OnAddItem(collection, item);
		}

		/// <summary>
		///	Overridden to handle C1LaunchPadItemCollection, Collection&lt;C1LaunchPadItem&gt; and Collection&lt;C1LaunchPage&gt; cases 
		///	(clearing item).
		/// </summary>
		protected override bool OnClearItems(object collection)
		{
			// Clear on the item collection goes to its base ClearItems.
			if(collection is C1LaunchPadItemCollection)
			{
				((C1LaunchPadItemCollection)collection).Clear();
				return true;
			}
			if(collection is System.Collections.ObjectModel.Collection<C1LaunchPadItem>)
			{
				((System.Collections.ObjectModel.Collection<C1LaunchPadItem>)collection).Clear();
				return true;
			}
            if (collection is System.Collections.ObjectModel.Collection<C1LaunchPage>)
            {
                ((System.Collections.ObjectModel.Collection<C1LaunchPage>)collection).Clear();
                return true;
            }
            return base.OnClearItems(collection);
		}
	}
}
