using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// Sizes of the ribbon's parts, in pixels.
	/// </summary>
	internal static class RibbonMetrics
	{
		public const int QatHeight = 24;
		public const int TabStripHeight = 24;
		public const int GroupsPanelHeight = 94;
		public const int SmallItemHeight = 22;
		public const int LargeItemHeight = 72;
		public const int GroupCaptionHeight = 17;
		public const int StatusBarHeight = 23;
	}

	/// <summary>
	/// An element that is lit while the designer points at it.
	/// </summary>
	public class RibbonHoverElement : ViewElement
	{
		private bool _hot;

		public bool IsHot()
		{
			return _hot;
		}

		public void SetHot(bool value)
		{
			if (_hot != value)
			{
				_hot = value;
				XView view = Owner;
				if (view != null)
					view.Invalidate();
			}
		}

		/// <summary>
		/// Gets the control that shows the element.
		/// </summary>
		internal virtual XView Owner
		{
			get { return null; }
		}

		internal override void Paint(Graphics g, Rectangle bounds, RibbonPainter painter)
		{
			if (_hot && AppearanceEnabled)
				painter.DrawHot(g, bounds);
		}
	}

	/// <summary>
	/// An element whose clicks go to the control at design time, such as a tab header.
	/// </summary>
	public abstract class RibbonSelectionTarget : RibbonHoverElement
	{
		private readonly ViewElement _text = new ViewElement();

		/// <summary>
		/// Gets the part that shows the caption.
		/// </summary>
		public ViewElement GetTextElement()
		{
			return _text;
		}

		public abstract RibbonElement GetOwnerItem();

		/// <summary>
		/// Gets whether the control that shows the element is being designed.
		/// </summary>
		public bool IsDesignTime
		{
			get { return Owner != null && Owner.Site != null && Owner.Site.DesignMode; }
		}
	}

	/// <summary>
	/// A tab's header on the tab strip.
	/// </summary>
	public class TabHeaderElement : RibbonSelectionTarget, IHitElement
	{
		private readonly RibbonTab _tab;

		internal TabHeaderElement(RibbonTab tab)
		{
			_tab = tab;
		}

		public override RibbonElement GetOwnerItem()
		{
			return _tab;
		}

		public RibbonElement GetTarget()
		{
			return DesignSelectable ? _tab : null;
		}

		internal override XView Owner
		{
			get { return _tab.Owner; }
		}

		internal void Layout(Graphics g, Font font, int x)
		{
			Size text = Size.Ceiling(g.MeasureString(_tab.Text, font));
			LogicalBounds = new Rectangle(x, 2, text.Width + 18, RibbonMetrics.TabStripHeight - 2);
			Clear();
			Add(GetTextElement());
			GetTextElement().LogicalBounds = new Rectangle(9, (LogicalBounds.Height - text.Height) / 2, text.Width, text.Height);
		}

		internal override void Paint(Graphics g, Rectangle bounds, RibbonPainter painter)
		{
			C1Ribbon ribbon = _tab.Ribbon;
			painter.DrawTabHeader(g, bounds, _tab.Text, ribbon != null && ReferenceEquals(ribbon.SelectedTab, _tab));
			base.Paint(g, bounds, painter);
		}
	}

	/// <summary>
	/// An element with a caption, such as a group.
	/// </summary>
	public abstract class RibbonCaptionElement : RibbonHoverElement
	{
		private readonly ViewElement _caption = new ViewElement();

		public ViewElement GetCaptionElement()
		{
			return _caption;
		}

		public abstract RibbonElement GetOwnerItem();
	}

	/// <summary>
	/// A group on the selected tab's page: its items in columns above its caption.
	/// </summary>
	public class GroupElement : RibbonCaptionElement, IHitElement
	{
		private readonly RibbonGroup _group;

		internal GroupElement(RibbonGroup group)
		{
			_group = group;
		}

		public override RibbonElement GetOwnerItem()
		{
			return _group;
		}

		public RibbonElement GetTarget()
		{
			return DesignSelectable ? _group : null;
		}

		internal override XView Owner
		{
			get { return _group.Owner; }
		}

		/// <summary>
		/// Places the group's items in columns, large items alone and up to three small ones in a
		/// column, and returns the group's width.
		/// </summary>
		internal int Layout(Graphics g, Font font, int x, int height)
		{
			Clear();
			int left = 4, top = 3, columnWidth = 0, row = 0;
			int itemsHeight = height - RibbonMetrics.GroupCaptionHeight - 6;
			foreach (RibbonItem item in _group.Items)
			{
				if (!item.Visible)
					continue;
				bool large = item.LargeImage != null || item is RibbonSeparator;
				Size size = item.Measure(g, font, large);
				if (large || row == 3)
				{
					left += columnWidth;
					columnWidth = 0;
					row = 0;
				}
				RibbonItemContext context = item.GetViewElement();
				context.LogicalBounds = large ? new Rectangle(left, top, size.Width, itemsHeight) : new Rectangle(left, top + row * RibbonMetrics.SmallItemHeight, size.Width, size.Height);
				context.Layout(g, font, large);
				Add(context);
				columnWidth = System.Math.Max(columnWidth, size.Width + 2);
				row = large ? 3 : row + 1;
			}
			left += columnWidth + 4;
			Size caption = Size.Ceiling(g.MeasureString(_group.Text, font));
			int width = System.Math.Max(left, caption.Width + 12 + (_group.HasLauncherButton ? 14 : 0));
			LogicalBounds = new Rectangle(x, 2, width, height - 4);
			Add(GetCaptionElement());
			GetCaptionElement().LogicalBounds = new Rectangle((width - caption.Width) / 2, height - 4 - RibbonMetrics.GroupCaptionHeight, caption.Width, RibbonMetrics.GroupCaptionHeight - 2);
			return width;
		}

		internal override void Paint(Graphics g, Rectangle bounds, RibbonPainter painter)
		{
			painter.DrawGroup(g, bounds, _group.Text, _group.HasLauncherButton);
			base.Paint(g, bounds, painter);
		}
	}

	/// <summary>
	/// The element that shows an item.
	/// </summary>
	public class RibbonItemContext : RibbonHoverElement, IHitElement
	{
		private readonly RibbonItem _item;
		private readonly ViewElement _text = new ViewElement();
		private bool _large;

		internal RibbonItemContext(RibbonItem item)
		{
			_item = item;
		}

		public RibbonItem GetOwnerItem()
		{
			return _item;
		}

		public RibbonElement GetTarget()
		{
			return DesignSelectable ? _item : null;
		}

		internal override XView Owner
		{
			get { return _item.Owner; }
		}

		/// <summary>
		/// Gets the part that shows the item's Text.
		/// </summary>
		protected ViewElement TextElement
		{
			get { return _text; }
		}

		internal bool IsLarge
		{
			get { return _large; }
		}

		/// <summary>
		/// Gets the bounds of the part that shows Text, in the view's client coordinates.
		/// </summary>
		public Rectangle GetTextBounds(XView view)
		{
			return view.GetElementBounds(_text);
		}

		/// <summary>
		/// Gets the bounds of the part that shows Label; empty for items without a label.
		/// </summary>
		public virtual Rectangle GetLabelBounds(XView view)
		{
			return Rectangle.Empty;
		}

		/// <summary>
		/// Gets the check box part, or null for items that have none.
		/// </summary>
		public virtual ViewElement GetCheckBoxElement()
		{
			return null;
		}

		/// <summary>
		/// Gets the font the item's Text is drawn with.
		/// </summary>
		public Font GetText()
		{
			XView view = Owner;
			return view != null ? view.Font : Control.DefaultFont;
		}

		/// <summary>
		/// Gets the font the item's Label is drawn with.
		/// </summary>
		public Font GetLabel()
		{
			return GetText();
		}

		/// <summary>
		/// Lays the control out again, so the bounds of the part that is about to be edited are
		/// up to date.
		/// </summary>
		public void PrepareTextEdit()
		{
			PositionFloaties();
		}

		/// <summary>
		/// Lays the control out again, so what floats over the item follows its new size.
		/// </summary>
		public void PositionFloaties()
		{
			RibbonHost host = _item.Owner;
			if (host != null)
				host.UpdateLayout();
		}

		/// <summary>
		/// Gets the control a control host shows, or null.
		/// </summary>
		public Control GetOwnerControl()
		{
			RibbonControlHost host = _item as RibbonControlHost;
			return host == null ? null : host.Control;
		}

		public bool IsImageAllowed()
		{
			return !(_item is RibbonSeparator || _item is RibbonProgressBar || _item is RibbonTrackBar || _item is RibbonControlHost || _item is RibbonItemContainer);
		}

		public bool IsLargeImageAvailable()
		{
			return IsImageAllowed() && !(_item.GetParent() is RibbonItemContainer) && !(_item.GetParent() is C1StatusBar);
		}

		public bool IsQatAllowed()
		{
			return _item.CanBeAddedToQat && _item.Ribbon != null && !(_item.GetParent() is RibbonQat) && !(_item is RibbonItemContainer);
		}

		/// <summary>
		/// Gets whether the item sits directly on a group or on the status bar.
		/// </summary>
		public bool IsRibbonBar
		{
			get { return _item.GetParent() is RibbonGroup || _item.GetParent() is C1StatusBar; }
		}

		/// <summary>
		/// Gets whether this item can hold the item another element shows.
		/// </summary>
		public bool CanContain(RibbonItemContext other)
		{
			return _item.GetItemKind().CanHost(other._item.GetItemKind());
		}

		internal virtual void Layout(Graphics g, Font font, bool large)
		{
			_large = large;
			Clear();
			Add(_text);
			Rectangle b = LogicalBounds;
			int image = IsImageAllowed() ? 20 : 3;
			_text.LogicalBounds = large ? new Rectangle(2, 38, b.Width - 4, b.Height - 40) : new Rectangle(image, 3, System.Math.Max(b.Width - image - 2, 0), b.Height - 6);
		}

		internal override void Paint(Graphics g, Rectangle bounds, RibbonPainter painter)
		{
			painter.DrawItem(g, bounds, _item, _large, GetTextBounds(bounds));
			base.Paint(g, bounds, painter);
		}

		/// <summary>
		/// Gets the text part's bounds when the element is drawn at the given place.
		/// </summary>
		protected Rectangle GetTextBounds(Rectangle bounds)
		{
			Rectangle r = _text.LogicalBounds;
			r.Offset(bounds.Location);
			return r;
		}
	}

	internal class CheckBoxItemContext : RibbonItemContext
	{
		private readonly ViewElement _check = new ViewElement();

		internal CheckBoxItemContext(RibbonCheckBox item) : base(item)
		{
		}

		public override ViewElement GetCheckBoxElement()
		{
			return _check;
		}

		internal override void Layout(Graphics g, Font font, bool large)
		{
			base.Layout(g, font, false);
			Add(_check);
			_check.LogicalBounds = new Rectangle(4, 4, 13, 13);
		}
	}

	/// <summary>
	/// An item with a caption (Label) and a box that shows its Text.
	/// </summary>
	public class TextItemContext : RibbonItemContext
	{
		private readonly ViewElement _label = new ViewElement();

		internal TextItemContext(RibbonItem item) : base(item)
		{
		}

		public override Rectangle GetLabelBounds(XView view)
		{
			return view.GetElementBounds(_label);
		}

		internal string Label
		{
			get
			{
				RibbonTextItem item = GetOwnerItem() as RibbonTextItem;
				RibbonComboBox combo = GetOwnerItem() as RibbonComboBox;
				return item != null ? item.Label : combo != null ? combo.Label : string.Empty;
			}
		}

		internal override void Layout(Graphics g, Font font, bool large)
		{
			Clear();
			Add(_label);
			Add(TextElement);
			Rectangle b = LogicalBounds;
			int label = string.IsNullOrEmpty(Label) ? 0 : Size.Ceiling(g.MeasureString(Label, font)).Width + 4;
			_label.LogicalBounds = new Rectangle(0, 3, label, b.Height - 6);
			TextElement.LogicalBounds = new Rectangle(label, 2, System.Math.Max(b.Width - label - 2, 0), b.Height - 4);
		}

		internal override void Paint(Graphics g, Rectangle bounds, RibbonPainter painter)
		{
			Rectangle label = _label.LogicalBounds;
			label.Offset(bounds.Location);
			painter.DrawTextItem(g, label, Label, GetTextBounds(bounds), GetOwnerItem().Text, this is DropDownItemContext || this is PickerItemContext);
			if (IsHot() && AppearanceEnabled)
				painter.DrawHot(g, bounds);
		}
	}

	public class SpinItemContext : TextItemContext
	{
		internal SpinItemContext(RibbonItem item) : base(item)
		{
		}
	}

	public class PickerItemContext : TextItemContext
	{
		internal PickerItemContext(RibbonItem item) : base(item)
		{
		}
	}

	public class DropDownItemContext : TextItemContext
	{
		internal DropDownItemContext(RibbonItem item) : base(item)
		{
		}
	}

	/// <summary>
	/// A toolbar, toggle group or the config toolbar: its items in a row.
	/// </summary>
	internal class ContainerItemContext : RibbonItemContext
	{
		internal ContainerItemContext(RibbonItemContainer item) : base(item)
		{
		}

		internal override void Layout(Graphics g, Font font, bool large)
		{
			Clear();
			int x = 2;
			foreach (RibbonItem item in ((RibbonItemContainer)GetOwnerItem()).Items)
			{
				if (!item.Visible)
					continue;
				Size size = item.Measure(g, font, false);
				RibbonItemContext context = item.GetViewElement();
				context.LogicalBounds = new Rectangle(x, 0, size.Width, LogicalBounds.Height);
				context.Layout(g, font, false);
				Add(context);
				x += size.Width;
			}
		}

		internal override void Paint(Graphics g, Rectangle bounds, RibbonPainter painter)
		{
			painter.DrawContainer(g, bounds);
			if (IsHot() && AppearanceEnabled)
				painter.DrawHot(g, bounds);
		}
	}

	/// <summary>
	/// The Quick Access Toolbar's bar.
	/// </summary>
	public class QuickAccessItem : RibbonItemContext
	{
		internal QuickAccessItem(RibbonQat qat) : base(qat)
		{
		}

		internal override void Layout(Graphics g, Font font, bool large)
		{
			Clear();
			int x = 4;
			foreach (RibbonItem item in ((RibbonQat)GetOwnerItem()).Items)
			{
				if (!item.Visible)
					continue;
				RibbonItemContext context = item.GetViewElement();
				context.LogicalBounds = new Rectangle(x, 1, 22, RibbonMetrics.QatHeight - 2);
				context.Layout(g, font, false);
				Add(context);
				x += 22;
			}
			LogicalBounds = new Rectangle(LogicalBounds.X, LogicalBounds.Y, x + 4, RibbonMetrics.QatHeight);
		}

		internal override void Paint(Graphics g, Rectangle bounds, RibbonPainter painter)
		{
			painter.DrawContainer(g, bounds);
			if (IsHot() && AppearanceEnabled)
				painter.DrawHot(g, bounds);
		}
	}

	/// <summary>
	/// The element a popup's items sit on; it stands for the item that opened the popup.
	/// </summary>
	public class PopupHost : RibbonItemContext
	{
		internal PopupHost(RibbonItem owner) : base(owner)
		{
		}

		public ViewElement GetOwnerElement()
		{
			return GetOwnerItem().GetViewElement();
		}
	}

	/// <summary>
	/// The status bar's two panes.
	/// </summary>
	public class StatusBarPaneSet : ViewElement
	{
		private readonly ViewElement _left = new ViewElement();
		private readonly ViewElement _right = new ViewElement();

		public ViewElement GetLeftPane()
		{
			return _left;
		}

		public ViewElement GetRightPane()
		{
			return _right;
		}

		internal void Layout(Graphics g, Font font, C1StatusBar bar, Rectangle bounds)
		{
			LogicalBounds = bounds;
			Clear();
			int right = LayoutPane(g, font, _right, bar.RightPaneItems, 0);
			int rightWidth = System.Math.Max(right + 6, 40);
			_left.LogicalBounds = new Rectangle(0, 0, bounds.Width - rightWidth, bounds.Height);
			_right.LogicalBounds = new Rectangle(bounds.Width - rightWidth, 0, rightWidth, bounds.Height);
			LayoutPane(g, font, _left, bar.LeftPaneItems, 0);
			Add(_left);
			Add(_right);
		}

		private static int LayoutPane(Graphics g, Font font, ViewElement pane, RibbonItemCollection items, int x)
		{
			pane.Clear();
			x += 3;
			foreach (RibbonItem item in items)
			{
				if (!item.Visible)
					continue;
				Size size = item.Measure(g, font, false);
				RibbonItemContext context = item.GetViewElement();
				context.LogicalBounds = new Rectangle(x, 1, size.Width, RibbonMetrics.StatusBarHeight - 2);
				context.Layout(g, font, false);
				pane.Add(context);
				x += size.Width + 2;
			}
			return x;
		}

		internal override void Paint(Graphics g, Rectangle bounds, RibbonPainter painter)
		{
			Rectangle right = _right.LogicalBounds;
			right.Offset(bounds.Location);
			painter.DrawStatusBar(g, bounds, right);
		}
	}
}
