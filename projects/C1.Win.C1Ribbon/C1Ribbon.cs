/*
 * A ribbon control that builds its screen from a tree of view elements. The constructor gives the
 * Quick Access Toolbar, application menu and config toolbar their parent ribbon and sizes the
 * docked control from the row metrics. BuildTree rebuilds the tree top to bottom: the toolbar if
 * it sits above, then the tab strip (menu button, visible tab headers left to right, and the
 * config toolbar at the right), then the groups panel with the selected tab's visible groups, then
 * the toolbar if it sits below. Mouse handlers hit-test that tree to select tabs and, once
 * InitToolTip has run, show tooltips.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using C1.Framework;
using C1.Util.Licensing;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// An Office-style ribbon: the application menu button, a tab strip, the selected tab's groups
	/// of items, and the Quick Access Toolbar.
	/// </summary>
	[Designer("C1.Win.C1Ribbon.Design.C1RibbonDesigner, C1.Win.C1Ribbon.Design")]
	public class C1Ribbon : RibbonHost
	{
		private readonly RibbonTabCollection _tabs;
		private readonly RibbonQat _qat = new RibbonQat();
		private readonly RibbonApplicationMenu _applicationMenu = new RibbonApplicationMenu();
		private readonly RibbonConfigToolBar _configToolBar = new RibbonConfigToolBar();
		private readonly ViewElement _page = new GroupsPanel();
		private RibbonTab _selectedTab;
		private ToolTip _toolTip;

		public C1Ribbon()
		{
			ProviderInfo.Validate(typeof(C1Ribbon), this);
			_tabs = new RibbonTabCollection(this);
			// The three frame parts are created with the ribbon, so their parent is set once,
			// here.
			_qat._parent = this;
			_applicationMenu._parent = this;
			_configToolBar._parent = this;
			_applicationMenu.Text = Strings.ApplicationMenu;
			Dock = DockStyle.Top;
			// The height adds all three rows, counting the toolbar row whether it is shown above,
			// below or not at all.
			Height = RibbonMetrics.QatHeight + RibbonMetrics.TabStripHeight + RibbonMetrics.GroupsPanelHeight;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("C1.Win.C1Ribbon.Design.RibbonTabCollectionEditor, C1.Win.C1Ribbon.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public RibbonTabCollection Tabs
		{
			get { return _tabs; }
		}

		/// <summary>
		/// Gets or sets the tab whose groups are shown; the first visible tab when none was chosen.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public RibbonTab SelectedTab
		{
			get
			{
				// A selection that was never made or whose tab left the collection falls back to
				// the first visible tab, or null when none is visible; a selected tab that is only
				// hidden stays selected.
				if (_selectedTab == null || !_tabs.Contains(_selectedTab))
				{
					_selectedTab = null;
					foreach (RibbonTab tab in _tabs)
					{
						if (tab.Visible)
						{
							_selectedTab = tab;
							break;
						}
					}
				}
				return _selectedTab;
			}
			set
			{
				// No membership check: a tab outside Tabs is replaced by the getter on its next
				// read.
				_selectedTab = value;
				UpdateLayout();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RibbonQat Qat
		{
			get { return _qat; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RibbonApplicationMenu ApplicationMenu
		{
			get { return _applicationMenu; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RibbonConfigToolBar ConfigToolBar
		{
			get { return _configToolBar; }
		}

		/// <summary>
		/// Puts the ribbon's frame parts (the Quick Access Toolbar, the application menu and the
		/// config toolbar) in the designer's container, so they can be selected and edited.
		/// </summary>
		public void CreateQat()
		{
			IDesignerHost host = Site == null ? null : (IDesignerHost)Site.GetService(typeof(IDesignerHost));
			if (host == null)
				return;
			foreach (RibbonItem part in new RibbonItem[] { _qat, _applicationMenu, _configToolBar })
			{
				if (part.Site == null)
					host.Container.Add(part);
			}
		}

		/// <summary>
		/// Makes the ribbon show its items' tooltips.
		/// </summary>
		public void InitToolTip()
		{
			if (_toolTip == null)
				_toolTip = new ToolTip();
		}

		/// <summary>
		/// Called before a tab is removed: another tab is selected in its place.
		/// </summary>
		public void RemovingTab(RibbonTab tab)
		{
			// Reads the getter so a fallback selection counts too. With tabs A, B, C: removing B
			// (index 1) selects A, removing A (index 0) selects B, and removing the only tab gives
			// null; visibility of the neighbour is not checked.
			if (ReferenceEquals(SelectedTab, tab))
			{
				int index = _tabs.IndexOf(tab);
				_selectedTab = index > 0 ? _tabs[index - 1] : _tabs.Count > 1 ? _tabs[1] : null;
			}
		}

		public override RibbonItemCollectionBase GetItems(RibbonItemListKind kind)
		{
			// Returns null for every kind.
			return null;
		}

		protected override void BuildTree(ViewElement root, Graphics g)
		{
			// The y of the next row; it grows by the toolbar height when the toolbar is above.
			int top = 0;
			if (_qat.Visible && !_qat.BelowRibbon)
			{
				AddQat(root, g, 0);
				top = RibbonMetrics.QatHeight;
			}
			int x = 0;
			RibbonItemContext menu = _applicationMenu.GetViewElement();
			if (_applicationMenu.Visible)
			{
				menu.LogicalBounds = new Rectangle(0, top, _applicationMenu.Measure(g, Font, false).Width, RibbonMetrics.TabStripHeight);
				menu.Layout(g, Font, false);
				root.Add(menu);
				// Tab headers start after the menu button plus a 4-pixel gap, or at 0 when the
				// menu is hidden.
				x = menu.LogicalBounds.Width + 4;
			}
			foreach (RibbonTab tab in _tabs)
			{
				if (!tab.Visible)
					continue;
				TabHeaderElement header = tab.GetViewElement();
				header.Layout(g, Font, x);
				// The header lays itself out at x, then keeps its size but is moved 2 pixels below
				// the row's top.
				header.LogicalBounds = new Rectangle(header.LogicalBounds.X, top + 2, header.LogicalBounds.Width, header.LogicalBounds.Height);
				root.Add(header);
				x += header.LogicalBounds.Width + 2;
			}
			if (_configToolBar.Visible && _configToolBar.Items.Count > 0)
			{
				int width = _configToolBar.Measure(g, Font, false).Width;
				RibbonItemContext bar = _configToolBar.GetViewElement();
				// Right-aligned with a 2-pixel margin: with a control 800 wide and a bar 60 wide,
				// the bar starts at 738.
				bar.LogicalBounds = new Rectangle(Width - width - 2, top + 1, width, RibbonMetrics.SmallItemHeight);
				bar.Layout(g, Font, false);
				root.Add(bar);
			}
			top += RibbonMetrics.TabStripHeight;
			_page.LogicalBounds = new Rectangle(0, top, Width, RibbonMetrics.GroupsPanelHeight);
			// The same panel is reused, so its old group elements are cleared before the selected
			// tab's groups are added again.
			_page.Clear();
			root.Add(_page);
			RibbonTab selected = SelectedTab;
			if (selected != null)
			{
				int left = 3;
				foreach (RibbonGroup group in selected.Groups)
				{
					if (!group.Visible)
						continue;
					GroupElement element = group.GetViewElement();
					// Layout returns the group's width; groups are spaced 3 pixels apart, so a
					// 100-wide group at 3 puts the next at 106.
					left += element.Layout(g, Font, left, RibbonMetrics.GroupsPanelHeight) + 3;
					_page.Add(element);
				}
			}
			// Here top already includes the tab strip, so the toolbar lands right under the groups
			// panel.
			if (_qat.Visible && _qat.BelowRibbon)
				AddQat(root, g, top + RibbonMetrics.GroupsPanelHeight);
		}

		private void AddQat(ViewElement root, Graphics g, int top)
		{
			QuickAccessItem bar = (QuickAccessItem)_qat.GetViewElement();
			bar.LogicalBounds = new Rectangle(4, top, 0, RibbonMetrics.QatHeight);
			bar.Layout(g, Font, false);
			root.Add(bar);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Walks up from the element under the pointer, so a click on anything inside a header
			// selects its tab.
			for (ViewElement hit = HitTest(e.Location); hit != null; hit = hit.GetParent())
			{
				TabHeaderElement header = hit as TabHeaderElement;
				if (header != null)
				{
					SelectedTab = (RibbonTab)header.GetOwnerItem();
					break;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (_toolTip == null)
				return;
			string text = null;
			// Stops at the nearest enclosing component whose tooltip is not null; null tooltips
			// let the walk go on up.
			for (ViewElement hit = HitTest(e.Location); hit != null && text == null; hit = hit.GetParent())
			{
				IHitElement target = hit as IHitElement;
				RibbonComponent c = target == null ? null : target.GetTarget() as RibbonComponent;
				if (c != null)
					text = c.ToolTip;
			}
			// The tooltip is reset only when the text under the pointer changes, not on each move.
			if (text != _toolTip.GetToolTip(this))
				_toolTip.SetToolTip(this, text);
		}

		protected override string TemplateElementName
		{
			get { return "ribbon"; }
		}

		protected override void SaveTemplate(XmlWriter writer)
		{
			foreach (RibbonTab tab in _tabs)
				tab.Save(writer);
		}

		protected override void LoadTemplate(XmlNode node)
		{
			// Loading replaces the tabs: existing ones are disposed first.
			_tabs.ClearAndDispose();
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.NodeType == XmlNodeType.Element && child.Name == "tab")
				{
					RibbonTab tab = new RibbonTab();
					// A missing id gives an empty name; the tab is in the collection before its
					// own Load runs.
					tab.Name = XmlAttributeReader.GetAttribute(child, "id", string.Empty);
					_tabs.Add(tab);
					tab.Load(child);
				}
			}
		}
	
		/// <summary>
		/// The page that shows the selected tab's groups.
		/// </summary>
		private sealed class GroupsPanel : ViewElement
		{
			internal override void Paint(Graphics g, Rectangle bounds, RibbonPainter painter)
			{
				painter.DrawGroupsPanel(g, bounds);
			}
		}
	}
}
