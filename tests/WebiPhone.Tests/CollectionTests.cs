/*
 * Checks how C1MultiView and C1NavigationListOptionListItem collections behave. MultiView builds a
 * numbered set of views with one selected, and the first test checks that removal keeps the
 * selection on the same view. The second test checks that option items come back in the order they
 * were added.
 */
using System.Collections.Generic;
using C1.Web.iPhone.C1MultiView;
using C1.Web.iPhone.C1NavigationList;
using Xunit;

namespace WebiPhone.Tests
{
	public class CollectionTests
	{
		/// <summary>
		/// Builds views with IDs V0 up to V(views-1), so each ID names its starting index.
		/// SelectedIndex is set only after all views exist, so any index below views is valid.
		/// </summary>
		private static C1MultiView MultiView(int views, int selected)
		{
			C1MultiView multiView = new C1MultiView();
			for (int i = 0; i < views; i++)
			{
				multiView.Views.Add(new C1View { ID = "V" + i });
			}
			multiView.SelectedIndex = selected;
			return multiView;
		}

		[Fact]
		public void RemovingAViewKeepsTheSameViewSelected()
		{
			// a view before the selected one, by control and by index
			C1MultiView multiView = MultiView(3, 2);
			// V0 sits before the selected V2, so the selected index has to drop from 2 to 1 for V2
			// to stay selected.
			multiView.Views.Remove(multiView.Views[0] as C1View);
			Assert.Equal("V2", multiView.SelectedPageView.ID);

			multiView = MultiView(5, 3);
			// Removing by index: V1 is before V3, so the selection moves from index 3 to 2 and
			// stays on V3.
			multiView.RemoveView(1);
			Assert.Equal("V3", multiView.SelectedPageView.ID);

			// the selected last view: the new last view is selected
			multiView = MultiView(3, 2);
			// Index 2 no longer exists once V2 is removed, so the selection falls back to index 1,
			// which is V1.
			multiView.RemoveView(2);
			Assert.Equal("V1", multiView.SelectedPageView.ID);
		}

		[Fact]
		public void OptionItemsOfAnOptionListCanBeEnumerated()
		{
			C1NavigationListOptionListItem list = new C1NavigationListOptionListItem();
			list.OptionItems.Add(new C1NavigationListOptionItem { Text = "Small" });
			list.OptionItems.Add(new C1NavigationListOptionItem { Text = "Large" });
			List<string> texts = new List<string>();
			// Enumeration must give the items in insertion order; the assertion below compares the
			// list in sequence.
			foreach (C1NavigationListOptionItem item in list.OptionItems)
			{
				texts.Add(item.Text);
			}
			Assert.Equal(new[] { "Small", "Large" }, texts);
		}
	}
}
