/*
 * Provides a design-time dialog that lists a C1NavigationList's DataBindings in a ListBox and
 * edits the selected binding in a PropertyGrid. Add appends a new binding and selects it, and
 * Remove deletes the selected one. SetComponent must be called before the form is used, since
 * every handler works through _navigationList.
 */
using System;
using System.Windows.Forms;
using C1.Util.Localization;

namespace C1.Web.iPhone.Design
{
	/// <summary>
	/// Edits the data bindings of a C1NavigationList: the list of bindings on the left, the
	/// selected binding's properties on the right.
	/// </summary>
	public class C1NavigationListBindingsEditorForm : Form
	{
		private C1.Web.iPhone.C1NavigationList.C1NavigationList _navigationList;
		private readonly ListBox _list = new ListBox();
		private readonly PropertyGrid _grid = new PropertyGrid();

		public C1NavigationListBindingsEditorForm()
		{
			Text = C1Localizer.GetString("C1NavigationList.BindingsEditor.Text");
			Width = 640;
			Height = 420;
			StartPosition = FormStartPosition.CenterParent;

			Button add = new Button { Text = C1Localizer.GetString("Add"), Dock = DockStyle.Top };
			Button remove = new Button { Text = C1Localizer.GetString("Remove"), Dock = DockStyle.Top };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			Panel left = new Panel { Dock = DockStyle.Left, Width = 220 };
			_list.Dock = DockStyle.Fill;
			_grid.Dock = DockStyle.Fill;
			// Controls added later are docked first, so Add sits on top, Remove below it, and the
			// list fills the rest.
			left.Controls.AddRange(new Control[] { _list, remove, add });
			Controls.AddRange(new Control[] { _grid, left, ok });
			AcceptButton = ok;

			_list.SelectedIndexChanged += delegate { _grid.SelectedObject = _list.SelectedItem; };
			// Refreshing after an edit makes the list show the binding's changed text.
			_grid.PropertyValueChanged += delegate { RefreshList(); };
			add.Click += delegate
			{
				_navigationList.DataBindings.Add(new C1.Web.iPhone.C1NavigationList.C1NavigationListItemBinding());
				RefreshList();
				// Selecting the new entry raises SelectedIndexChanged, which puts it in the grid.
				_list.SelectedIndex = _list.Items.Count - 1;
			};
			remove.Click += delegate
			{
				if (_list.SelectedIndex >= 0)
				{
					_navigationList.DataBindings.RemoveAt(_list.SelectedIndex);
					RefreshList();
				}
			};
		}

		/// <summary>
		/// Sets the navigation list whose bindings the form edits.
		/// </summary>
		public void SetComponent(object component)
		{
			_navigationList = (C1.Web.iPhone.C1NavigationList.C1NavigationList)component;
			RefreshList();
		}

		private void RefreshList()
		{
			int selected = _list.SelectedIndex;
			_list.Items.Clear();
			foreach (C1.Web.iPhone.C1NavigationList.C1NavigationListItemBinding binding in _navigationList.DataBindings)
			{
				_list.Items.Add(binding);
			}
			// Keeps the old index where it still exists: with three bindings and index 2 selected,
			// removing one leaves Min(2, 1) = 1, and with none left the index becomes -1.
			_list.SelectedIndex = Math.Min(selected, _list.Items.Count - 1);
		}
	}
}
