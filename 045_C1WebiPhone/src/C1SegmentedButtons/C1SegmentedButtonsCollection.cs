#region Using Directives

using System.ComponentModel;
#if !NETCOREAPP3_0
#endif
using C1.Web.iPhone.C1TabBarController;
using System.Web;
using rscg = System.Web.UI.WebControls;

#endregion

namespace C1.Web.iPhone.C1SegmentedButtons
{
	/// <summary>
	/// Represents a collection of <see cref="C1SegmentedButton"/> objects.
	/// </summary>
	[Editor( "System.Windows.Forms.Design.CollectionEditor, System.Design",
	 "System.Drawing.Design.UITypeEditor, System.Drawing" )]
	public class C1SegmentedButtonsCollection : C1TabBarItemCollectionBase
	{
		/// <summary>
		/// Creates an instance of <see cref="C1SegmentedButtonsCollection"/> class.
		/// </summary>
		/// <param name="owner">
		/// Owner of the collection (<see cref="C1SegmentedButtons"/> control
		/// </param>
		public C1SegmentedButtonsCollection( C1SegmentedButtons owner )
			: base( owner )
		{
		}
	}
}
