/*
 * Runs the dialog in which the strings of a designed component's assembly are translated.
 * DoOpenDesigner gathers the assembly's resources and, when the environment yields a solution with
 * projects, a project source, then shows the form modally. The constructor lays out the controls,
 * loads the LocalizationDocument and mirrors its non-string nodes in the tree. Selecting a node
 * rebuilds the grid from the strings it collects. Cell edits go back to the document's entries,
 * and Save writes the whole document to the project.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace C1.C1Preview.Design.Localization
{
	/// <summary>
	/// The "Localize" dialog: lists the strings of the designed component's assembly (its Strings
	/// class and its forms) with their translations, one column a culture. Inside Visual Studio the
	/// translations are read from and saved to the startup project's C1LocalizedResources folder.
	/// </summary>
	internal class StringsDesigner : Form
	{
		private readonly ReferenceResourceInfo _resources;
		private readonly ProjectLocalizationSource _project;
		private readonly LocalizationDocument _document = new LocalizationDocument();
		private readonly RegistryStore _store = new RegistryStore("StringsDesigner");
		private readonly TreeView _tree = new TreeView();
		private readonly DataGridView _grid = new DataGridView();
		private readonly ComboBox _cultures = new ComboBox();
		private readonly Button _saveButton = new Button();
		/// <summary>
		/// Row i of the grid shows _shown[i]. ShowStrings replaces the list each time it rebuilds
		/// the rows, and OnCellEndEdit maps an edited row back to its node through it.
		/// </summary>
		private List<StringPropertyNode> _shown = new List<StringPropertyNode>();

		/// <summary>
		/// Opens the dialog for the component a designer edits.
		/// </summary>
		public static void DoOpenDesigner(ComponentDesigner designer)
		{
			Type type = designer.Component.GetType();
			// With throwOnError false, a missing Strings type yields null and the component's own
			// type is used instead; a null namespace gives ".Strings", which takes the same
			// fallback.
			Type resourceType = type.Assembly.GetType(type.Namespace + ".Strings", false) ?? type;
			ReferenceResourceInfo resources = new ReferenceResourceInfo(default(Reference), type.Assembly, resourceType);
			ProjectLocalizationSource project = null;
			DTE dte = new DTE(null);
			// If any of these conditions fails, project stays null, which disables Save and adds
			// the note that translations can't be saved.
			if (DTE.Initialize(designer, ref dte) && dte.Solution.IsValid && dte.Solution.Projects.Count > 0)
				project = new ProjectLocalizationSource(dte.Solution.Projects[1], true);
			using (StringsDesigner form = new StringsDesigner(resources, project))
			{
				form.ShowDialog();
			}
		}

		internal StringsDesigner(ReferenceResourceInfo resources, ProjectLocalizationSource project)
		{
			_resources = resources;
			_project = project;
			Text = string.Format(DesignLocalizationStrings.StringsDesigner.Caption, resources.GetAssemblyName());
			Size = new Size(640, 420);
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			MinimizeBox = false;

			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 34;
			buttons.FlowDirection = FlowDirection.RightToLeft;
			Button close = new Button();
			close.Text = DesignLocalizationStrings.StringsDesigner.Close;
			close.DialogResult = DialogResult.Cancel;
			_saveButton.Text = DesignLocalizationStrings.StringsDesigner.Save;
			_saveButton.Enabled = project != null;
			_saveButton.Click += delegate { _document.SaveAll(_resources, _project); };
			Button add = new Button();
			add.Text = DesignLocalizationStrings.StringsDesigner.AddCulture;
			add.AutoSize = true;
			add.Click += OnAddCulture;
			_cultures.DropDownStyle = ComboBoxStyle.DropDownList;
			_cultures.Width = 180;
			foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.NeutralCultures | CultureTypes.SpecificCultures))
			{
				if (!ci.Equals(CultureInfo.InvariantCulture))
					_cultures.Items.Add(new LocaleEntry(ci, 0, 0));
			}
			// Setting Sorted after the items are added also sorts those already in the list, so
			// the cultures appear in order of their display text.
			_cultures.Sorted = true;
			// With RightToLeft flow the first control added sits at the right edge: Close, then
			// Save, Add Culture and the culture list towards the left.
			buttons.Controls.AddRange(new Control[] { close, _saveButton, add, _cultures });
			CancelButton = close;

			_tree.Dock = DockStyle.Left;
			_tree.Width = 200;
			_tree.HideSelection = false;
			_tree.ImageList = new ImageList();
			_tree.AfterSelect += delegate { ShowStrings(); };

			_grid.Dock = DockStyle.Fill;
			_grid.AllowUserToAddRows = false;
			_grid.AllowUserToDeleteRows = false;
			_grid.RowHeadersVisible = false;
			_grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			_grid.CellEndEdit += OnCellEndEdit;

			// Docking lays out the controls from the last added to the first. So the buttons take
			// the bottom strip, the tree takes the left of what remains, and the grid, added
			// first, fills the rest; the note, added after all of them, spans the top.
			Controls.Add(_grid);
			Controls.Add(_tree);
			Controls.Add(buttons);
			if (project == null)
			{
				Label note = new Label();
				note.Text = DesignLocalizationStrings.StringsDesigner.NoProject;
				note.Dock = DockStyle.Top;
				note.Height = 32;
				Controls.Add(note);
			}

			_document.LoadForms(resources, project);
			TreeNode root = AddNode(_tree.Nodes, _document);
			root.Expand();
			// Selecting the root raises AfterSelect, whose handler runs ShowStrings, so the grid
			// is filled before the form is shown.
			_tree.SelectedNode = root;
			_store.RestoreFormState(this);
		}

		/// <summary>
		/// Gets the strings the grid lists, with the translation of each in each culture's column.
		/// </summary>
		internal DataGridView Grid
		{
			get { return _grid; }
		}

		private TreeNode AddNode(TreeNodeCollection nodes, ResourceNode node)
		{
			string imageKey, selectedKey;
			node.RegisterImage(_tree.ImageList, out imageKey, out selectedKey);
			TreeNode tn = nodes.Add(node.Name, node.LocalizedText ?? node.Name, selectedKey, selectedKey);
			tn.Tag = node;
			TypeNode group = node as TypeNode;
			if (group != null)
			{
				foreach (ResourceNode child in group.GetChildren())
				{
					// String nodes are left out of the tree and appear only as grid rows; every
					// other child is added recursively with its own children.
					if (!(child is StringPropertyNode))
						AddNode(tn.Nodes, child);
				}
			}
			return tn;
		}

		private void ShowStrings()
		{
			// Columns are rebuilt as well, since adding a culture adds one. Column 0 is the
			// string's path and column 1 its default, both read-only; from column 2 on there is
			// one column per culture, in the order GetCultures returns.
			_grid.Rows.Clear();
			_grid.Columns.Clear();
			_grid.Columns.Add("Name", DesignLocalizationStrings.StringsDesigner.NameColumn);
			_grid.Columns.Add("Default", DesignLocalizationStrings.StringsDesigner.DefaultColumn);
			_grid.Columns[0].ReadOnly = true;
			_grid.Columns[1].ReadOnly = true;
			foreach (LocaleEntry locale in _document.GetCultures())
				_grid.Columns.Add(locale.Culture.Name, locale.ToString());
			_shown = new List<StringPropertyNode>();
			ResourceNode selected = _tree.SelectedNode == null ? null : (ResourceNode)_tree.SelectedNode.Tag;
			if (selected != null)
				selected.CollectStrings(_shown);
			foreach (StringPropertyNode node in _shown)
			{
				List<object> cells = new List<object>();
				cells.Add(node.GetFullPath());
				cells.Add(node.GetValue());
				foreach (LocaleEntry locale in _document.GetCultures())
				{
					LocalizedEntry entry = node.GetEntries().FindEntry(locale.Culture);
					cells.Add(entry == null ? string.Empty : entry.GetText());
				}
				_grid.Rows.Add(cells.ToArray());
			}
		}

		private void OnAddCulture(object sender, EventArgs e)
		{
			LocaleEntry locale = _cultures.SelectedItem as LocaleEntry;
			if (locale != null)
			{
				_document.AddCulture(locale.Culture);
				ShowStrings();
			}
		}

		private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
		{
			// Edits in the path or default column, or on a row outside _shown, are ignored. For an
			// edit in column 3, the culture is GetCultures()[1].
			if (e.ColumnIndex < 2 || e.RowIndex < 0 || e.RowIndex >= _shown.Count)
				return;
			LocaleEntry locale = _document.GetCultures()[e.ColumnIndex - 2];
			LocalizedEntry entry = _shown[e.RowIndex].GetEntries().FindEntry(locale.Culture);
			// Where the string has no entry for that culture, the typed text stays in the grid
			// cell only and is not written to the document.
			if (entry != null)
				entry.SetText(Convert.ToString(_grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value));
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			_store.SaveFormState(this);
			_resources.Dispose();
			if (_project != null)
				_project.Release();
			base.OnFormClosed(e);
		}
	}
}
