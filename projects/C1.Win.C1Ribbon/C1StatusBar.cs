/*
 * A status bar whose items live in two collections, a left pane and a right pane, both owned by
 * this host. BuildTree lays out one pane set over the client rectangle and adds it to the view
 * tree; GetItems maps list kinds to the two collections. Templates store each pane as its own
 * element holding its items.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using C1.Framework;
using C1.Util.Licensing;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// A status bar in the ribbon's style, with a left pane and a right pane of items.
	/// </summary>
	[Designer("C1.Win.C1Ribbon.Design.C1StatusBarDesigner, C1.Win.C1Ribbon.Design")]
	public class C1StatusBar : RibbonHost
	{
		private readonly RibbonItemCollection _leftPaneItems;
		private readonly RibbonItemCollection _rightPaneItems;
		private readonly StatusBarPaneSet _panes = new StatusBarPaneSet();

		public C1StatusBar()
		{
			ProviderInfo.Validate(typeof(C1StatusBar), this);
			_leftPaneItems = new RibbonItemCollection(this);
			_rightPaneItems = new RibbonItemCollection(this);
			Dock = DockStyle.Bottom;
			Height = RibbonMetrics.StatusBarHeight;
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("C1.Win.C1Ribbon.Design.RibbonItemCollectionEditor, C1.Win.C1Ribbon.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public RibbonItemCollection LeftPaneItems
		{
			get { return _leftPaneItems; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("C1.Win.C1Ribbon.Design.RibbonItemCollectionEditor, C1.Win.C1Ribbon.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public RibbonItemCollection RightPaneItems
		{
			get { return _rightPaneItems; }
		}

		/// <summary>
		/// Gets the element that holds the two panes.
		/// </summary>
		public StatusBarPaneSet GetPanes()
		{
			// The layout is brought up to date first, so the returned panes have current bounds.
			EnsureLayout();
			return _panes;
		}

		public override RibbonItemCollectionBase GetItems(RibbonItemListKind kind)
		{
			// Items means the left pane and RightPaneItems the right one; any other kind gives
			// null.
			return kind == RibbonItemListKind.Items ? _leftPaneItems : kind == RibbonItemListKind.RightPaneItems ? _rightPaneItems : null;
		}

		protected override void BuildTree(ViewElement root, Graphics g)
		{
			_panes.Layout(g, Font, this, ClientRectangle);
			root.Add(_panes);
		}

		protected override string TemplateElementName
		{
			get { return "statusbar"; }
		}

		protected override void SaveTemplate(XmlWriter writer)
		{
			foreach (RibbonItemCollection pane in new RibbonItemCollection[] { _leftPaneItems, _rightPaneItems })
			{
				// The template is a left element followed by a right element, each with its items
				// in collection order.
				writer.WriteStartElement(pane == _leftPaneItems ? "left" : "right");
				foreach (RibbonItem item in pane)
					item.Save(writer);
				writer.WriteEndElement();
			}
		}

		protected override void LoadTemplate(XmlNode node)
		{
			_leftPaneItems.ClearAndDispose();
			_rightPaneItems.ClearAndDispose();
			foreach (XmlNode pane in node.ChildNodes)
			{
				// Children other than left and right are skipped; a repeated left or right element
				// appends to that same pane.
				RibbonItemCollection items = pane.Name == "left" ? _leftPaneItems : pane.Name == "right" ? _rightPaneItems : null;
				if (items == null)
					continue;
				foreach (XmlNode child in pane.ChildNodes)
				{
					// Non-element nodes and nodes FromXml returns null for are skipped; an item is
					// added to its pane before its Load runs.
					RibbonItem item = child.NodeType == XmlNodeType.Element ? RibbonItem.FromXml(child) : null;
					if (item != null)
					{
						items.Add(item);
						item.Load(child);
					}
				}
			}
		}
	}
}
