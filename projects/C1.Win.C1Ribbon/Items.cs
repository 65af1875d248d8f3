/*
 * Defines the concrete ribbon items and the abstract bases they share. Setters that change what an
 * item shows store the value and then call OnChanged. Each Measure override gives the size the
 * layout reserves for the item, and CreateContext picks the context object that backs it.
 * Containers, drop-downs and the application menu each own a RibbonItemCollection whose owner is
 * the item itself, so an item added to that list gets the item as its parent. GetItems maps a list
 * kind to one of those collections.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;

namespace C1.Win.C1Ribbon
{
	public class RibbonButton : RibbonItem
	{
	}

	public class RibbonToggleButton : RibbonButton
	{
		private bool _pressed;

		[DefaultValue(false)]
		public bool Pressed
		{
			get { return _pressed; }
			set { _pressed = value; OnChanged(); }
		}

		/// <summary>
		/// The DefaultValue attributes in this file match the field and property initializers, so
		/// the designer treats an untouched value as default and leaves it out of generated code;
		/// change both together.
		/// </summary>
		[DefaultValue(true)]
		public bool CanDepress { get; set; } = true;

		[DefaultValue(null)]
		public string ToggleGroupName { get; set; }

		/// <summary>
		/// Gets whether the button belongs to a toggle group, which then decides its group name and
		/// whether it can be released.
		/// </summary>
		public bool FromRbg()
		{
			return GetParent() is RibbonToggleGroup;
		}

		/// <summary>
		/// A click presses the button, or releases it when it can be released.
		/// </summary>
		protected internal override void OnClick(EventArgs e)
		{
			// A released button is always pressed. A pressed button is released only when
			// CanDepress is true, so with CanDepress false a second click leaves it pressed.
			if (!_pressed || CanDepress)
				Pressed = !_pressed;
			// The new state is stored before the base click runs, so anything the base call raises
			// already sees it.
			base.OnClick(e);
		}
	}

	public class RibbonCheckBox : RibbonItem
	{
		private bool _checked;

		[DefaultValue(false)]
		public bool Checked
		{
			get { return _checked; }
			set { _checked = value; OnChanged(); }
		}

		protected override RibbonItemContext CreateContext()
		{
			return new CheckBoxItemContext(this);
		}

		protected internal override void OnClick(EventArgs e)
		{
			// Unlike the toggle button, every click flips the check mark, and the new value is
			// stored before the base click runs.
			Checked = !_checked;
			base.OnClick(e);
		}
	}

	public class RibbonLabel : RibbonItem
	{
	}

	public class RibbonSeparator : RibbonItem
	{
		internal override Size Measure(Graphics g, Font font, bool large)
		{
			// The width is always 6; only the height follows the large or small row size.
			return new Size(6, large ? RibbonMetrics.LargeItemHeight : RibbonMetrics.SmallItemHeight);
		}
	}

	public class RibbonListItem : RibbonItem
	{
	}

	public class RibbonGalleryItem : RibbonItem
	{
	}

	public class RibbonColorPickerItem : RibbonItem
	{
	}

	/// <summary>
	/// An item that shows a caption (Label) beside a box the user types in (Text).
	/// </summary>
	public abstract class RibbonTextItem : RibbonItem
	{
		private string _label = string.Empty;
		private int _textAreaWidth = 80;

		[Localizable(true), DefaultValue("")]
		public string Label
		{
			get { return _label; }
			// Null is stored as an empty string, so Label never returns null.
			set { _label = value ?? string.Empty; OnChanged(); }
		}

		[DefaultValue(80)]
		public int TextAreaWidth
		{
			get { return _textAreaWidth; }
			set { _textAreaWidth = value; OnChanged(); }
		}

		[DefaultValue(HorizontalAlignment.Left)]
		public HorizontalAlignment TextAlign { get; set; }

		[DefaultValue(0)]
		public int MaxLength { get; set; }

		internal override Size Measure(Graphics g, Font font, bool large)
		{
			// A label adds its measured width rounded up plus a 4-pixel gap. For example, a label
			// measuring 30.2 pixels becomes 31 + 4 = 35, and with the default 80-pixel text area
			// the item is 35 + 80 + 2 = 117 wide. The height is the small row height even when
			// large is true.
			int label = string.IsNullOrEmpty(Label) ? 0 : Size.Ceiling(g.MeasureString(Label, font)).Width + 4;
			return new Size(label + _textAreaWidth + 2, RibbonMetrics.SmallItemHeight);
		}

		protected override RibbonItemContext CreateContext()
		{
			return new TextItemContext(this);
		}
	}

	public class RibbonTextBox : RibbonTextItem
	{
	}

	public class RibbonNumericBox : RibbonTextItem
	{
		protected override RibbonItemContext CreateContext()
		{
			return new SpinItemContext(this);
		}
	}

	public class RibbonDatePicker : RibbonTextItem
	{
		protected override RibbonItemContext CreateContext()
		{
			return new PickerItemContext(this);
		}
	}

	public class RibbonTimePicker : RibbonTextItem
	{
		protected override RibbonItemContext CreateContext()
		{
			return new PickerItemContext(this);
		}
	}

	public class RibbonProgressBar : RibbonItem
	{
		private int _minimum;
		private int _maximum = 100;
		private int _value;

		[DefaultValue(0)]
		public int Minimum
		{
			get { return _minimum; }
			set { _minimum = value; OnChanged(); }
		}

		[DefaultValue(100)]
		public int Maximum
		{
			get { return _maximum; }
			set { _maximum = value; OnChanged(); }
		}

		[DefaultValue(0)]
		public int Value
		{
			get { return _value; }
			set { _value = value; OnChanged(); }
		}

		[DefaultValue(100)]
		public int Width { get; set; } = 100;

		[DefaultValue(16)]
		public int Height { get; set; } = 16;

		internal override Size Measure(Graphics g, Font font, bool large)
		{
			// Only Width feeds the layout; the height is the small row height.
			return new Size(Width, RibbonMetrics.SmallItemHeight);
		}
	}

	public class RibbonTrackBar : RibbonItem
	{
		private int _minimum;
		private int _maximum = 100;
		private int _value;

		[DefaultValue(0)]
		public int Minimum
		{
			get { return _minimum; }
			set { _minimum = value; OnChanged(); }
		}

		[DefaultValue(100)]
		public int Maximum
		{
			get { return _maximum; }
			set { _maximum = value; OnChanged(); }
		}

		[DefaultValue(0)]
		public int Value
		{
			get { return _value; }
			set { _value = value; OnChanged(); }
		}

		[DefaultValue(1)]
		public int StepFrequency { get; set; } = 1;

		[DefaultValue(10)]
		public int TickFrequency { get; set; } = 10;

		[DefaultValue(100)]
		public int Width { get; set; } = 100;

		[DefaultValue(400)]
		public int ButtonPressDelay { get; set; } = 400;

		[DefaultValue(100)]
		public int ButtonPressInterval { get; set; } = 100;

		internal override Size Measure(Graphics g, Font font, bool large)
		{
			return new Size(Width, RibbonMetrics.SmallItemHeight);
		}
	}

	/// <summary>
	/// Puts a Windows Forms control on the ribbon. A derived class names the control it hosts.
	/// </summary>
	public abstract class RibbonControlHost : RibbonItem
	{
		private readonly Control _control;

		protected RibbonControlHost(Control control)
		{
			_control = control;
		}

		[Browsable(false)]
		public Control Control
		{
			get { return _control; }
		}

		internal override Size Measure(Graphics g, Font font, bool large)
		{
			// The width follows the hosted control's current Width, read on each measure.
			return new Size(_control.Width, RibbonMetrics.SmallItemHeight);
		}
	}

	/// <summary>
	/// An item that holds other items.
	/// </summary>
	public abstract class RibbonItemContainer : RibbonItem
	{
		private readonly RibbonItemCollection _items;

		protected RibbonItemContainer()
		{
			// The collection is given this item as owner, so items added to it get this container
			// as parent, and the layout is redone through the owner's host.
			_items = new RibbonItemCollection(this);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("C1.Win.C1Ribbon.Design.RibbonItemCollectionEditor, C1.Win.C1Ribbon.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public RibbonItemCollection Items
		{
			get { return _items; }
		}

		/// <summary>
		/// Gets whether the container currently shows no items.
		/// </summary>
		[Browsable(false)]
		public bool Collapsed
		{
			// True when the list is empty or the container itself is hidden, whatever its items'
			// own visibility.
			get { return _items.Count == 0 || !Visible; }
		}

		public override RibbonItemCollectionBase GetItems(RibbonItemListKind kind)
		{
			// Only the Items kind maps to a list here; any other kind gives null.
			return kind == RibbonItemListKind.Items ? _items : null;
		}

		internal override Size Measure(Graphics g, Font font, bool large)
		{
			// Starts from 4 pixels of padding and adds the small-size width of each visible child;
			// hidden children take no room. Two children of 20 and 30 give 54. An empty container
			// gives 4, which the minimum raises to 16.
			int width = 4;
			foreach (RibbonItem item in _items)
			{
				if (item.Visible)
					width += item.Measure(g, font, false).Width;
			}
			return new Size(Math.Max(width, 16), RibbonMetrics.SmallItemHeight);
		}

		protected override RibbonItemContext CreateContext()
		{
			return new ContainerItemContext(this);
		}
	}

	public class RibbonToolBar : RibbonItemContainer
	{
	}

	public class RibbonToggleGroup : RibbonItemContainer
	{
	}

	/// <summary>
	/// An item that opens a list of items.
	/// </summary>
	public abstract class RibbonDropDownBase : RibbonItem
	{
		private readonly RibbonItemCollection _items;

		protected RibbonDropDownBase()
		{
			_items = new RibbonItemCollection(this);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("C1.Win.C1Ribbon.Design.RibbonItemCollectionEditor, C1.Win.C1Ribbon.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public RibbonItemCollection Items
		{
			get { return _items; }
		}

		public override RibbonItemCollectionBase GetItems(RibbonItemListKind kind)
		{
			return kind == RibbonItemListKind.Items ? _items : null;
		}

		internal override Size Measure(Graphics g, Font font, bool large)
		{
			// Takes the base item's size and makes it 10 pixels wider, keeping its height.
			Size s = base.Measure(g, font, large);
			s.Width += 10;
			return s;
		}
	}

	public class RibbonMenu : RibbonDropDownBase
	{
	}

	public class RibbonSplitButton : RibbonDropDownBase
	{
	}

	public class RibbonGallery : RibbonDropDownBase
	{
	}

	public class RibbonColorPicker : RibbonDropDownBase
	{
	}

	public class RibbonComboBox : RibbonDropDownBase
	{
		private string _label = string.Empty;
		private int _textAreaWidth = 80;

		[Localizable(true), DefaultValue("")]
		public string Label
		{
			get { return _label; }
			// As with the text items, null becomes an empty string.
			set { _label = value ?? string.Empty; OnChanged(); }
		}

		[DefaultValue(80)]
		public int TextAreaWidth
		{
			get { return _textAreaWidth; }
			set { _textAreaWidth = value; OnChanged(); }
		}

		[DefaultValue(HorizontalAlignment.Left)]
		public HorizontalAlignment TextAlign { get; set; }

		[DefaultValue(0)]
		public int MaxLength { get; set; }

		[DefaultValue(RibbonComboBoxStyle.DropDown)]
		public RibbonComboBoxStyle DropDownStyle { get; set; }

		internal override Size Measure(Graphics g, Font font, bool large)
		{
			int label = string.IsNullOrEmpty(Label) ? 0 : Size.Ceiling(g.MeasureString(Label, font)).Width + 4;
			// Same sum as the text items, but with 14 rather than 2 added. A 35-pixel label and
			// the default 80-pixel area give 35 + 80 + 14 = 129.
			return new Size(label + _textAreaWidth + 14, RibbonMetrics.SmallItemHeight);
		}

		protected override RibbonItemContext CreateContext()
		{
			return new DropDownItemContext(this);
		}
	}

	public class RibbonFontComboBox : RibbonComboBox
	{
	}

	/// <summary>
	/// The menu behind the round button at the left of the tab strip.
	/// </summary>
	public class RibbonApplicationMenu : RibbonDropDownBase
	{
		private readonly RibbonItemCollection _leftPaneItems;

		public RibbonApplicationMenu()
		{
			// A second collection with the same owner, so left-pane items also get the menu as
			// parent and are kept apart from Items.
			_leftPaneItems = new RibbonItemCollection(this);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public RibbonItemCollection LeftPaneItems
		{
			get { return _leftPaneItems; }
		}

		public override bool IsLocked
		{
			// Always true for the application menu.
			get { return true; }
		}

		public override RibbonItemCollectionBase GetItems(RibbonItemListKind kind)
		{
			// LeftPaneItems selects the left-pane list; every other kind goes to the base, which
			// maps Items to the main list and anything else to null.
			return kind == RibbonItemListKind.LeftPaneItems ? _leftPaneItems : base.GetItems(kind);
		}

		internal override Size Measure(Graphics g, Font font, bool large)
		{
			// A fixed size, 54 wide and as tall as the tab strip, whatever the caption or font.
			return new Size(54, RibbonMetrics.TabStripHeight);
		}
	}

	/// <summary>
	/// The toolbar at the right end of the tab strip.
	/// </summary>
	public class RibbonConfigToolBar : RibbonItemContainer
	{
	}
}
