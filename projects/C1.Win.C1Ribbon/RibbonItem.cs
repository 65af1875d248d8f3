using System;
using System.ComponentModel;
using System.Drawing;
using C1.Framework;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// The base of everything a group, toolbar, status bar pane or the Quick Access Toolbar holds.
	/// </summary>
	[Designer("C1.Win.C1Ribbon.Design.RibbonItemDesigner, C1.Win.C1Ribbon.Design")]
	[DefaultEvent("Click")]
	public abstract partial class RibbonItem : RibbonComponent
	{
		private Image _smallImage;
		private Image _largeImage;
		private RibbonItemContext _context;
		private bool _canBeAddedToQat = true;
		internal RibbonItem _qatSource;

		[Localizable(true), DefaultValue("")]
		public string Description { get; set; }

		/// <summary>
		/// Occurs when the user clicks the item.
		/// </summary>
		public event EventHandler Click;

		/// <summary>
		/// Raises Click; the ribbon calls it for a click on the item or on its Quick Access Toolbar entry.
		/// </summary>
		protected internal virtual void OnClick(EventArgs e)
		{
			EventHandler handler = Click;
			if (handler != null)
				handler(this, e);
		}

		[DefaultValue(null), Editor("C1.Win.C1Ribbon.Design.SmallImageUITypeEditor, C1.Win.C1Ribbon.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public Image SmallImage
		{
			get { return _smallImage; }
			set { _smallImage = value; OnChanged(); }
		}

		[DefaultValue(null), Editor("C1.Win.C1Ribbon.Design.LargeImageUITypeEditor, C1.Win.C1Ribbon.Design", typeof(System.Drawing.Design.UITypeEditor))]
		public Image LargeImage
		{
			get { return _largeImage; }
			set { _largeImage = value; OnChanged(); }
		}

		/// <summary>
		/// Gets or sets whether the user may add the item to the Quick Access Toolbar.
		/// </summary>
		[DefaultValue(true)]
		public bool CanBeAddedToQat
		{
			get { return _canBeAddedToQat; }
			set { _canBeAddedToQat = value; }
		}

		/// <summary>
		/// Gets whether the Quick Access Toolbar shows the item.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool ShowInQat
		{
			get { return Ribbon != null && Ribbon.Qat.Items.Contains(this); }
		}

		/// <summary>
		/// Gets whether the item is part of the ribbon's frame and so cannot be removed.
		/// </summary>
		[Browsable(false)]
		public virtual bool IsLocked
		{
			get { return false; }
		}

		internal override ViewElement View
		{
			get { return GetViewElement(); }
		}

		/// <summary>
		/// Gets the view element that shows the item.
		/// </summary>
		public RibbonItemContext GetViewElement()
		{
			if (_context == null)
				_context = CreateContext();
			return _context;
		}

		protected virtual RibbonItemContext CreateContext()
		{
			return new RibbonItemContext(this);
		}

		public RibbonItemKind GetItemKind()
		{
			return new RibbonItemKind(GetType());
		}

		public RibbonGroup GetGroup()
		{
			RibbonElement e = GetParent();
			while (e is RibbonItem)
				e = e.GetParent();
			return e as RibbonGroup;
		}

		public RibbonTab GetTab()
		{
			RibbonGroup group = GetGroup();
			return group == null ? null : group.GetTab();
		}

		/// <summary>
		/// Gets the text the collection editor lists the item under.
		/// </summary>
		public string GetCollectionEditorDisplayText()
		{
			string name = Site != null ? Site.Name : Name;
			if (string.IsNullOrEmpty(name))
				return Text;
			return string.IsNullOrEmpty(Text) ? name : name + " - " + Text;
		}

		/// <summary>
		/// Makes a Quick Access Toolbar entry for this item: a new item of the same kind that shows
		/// the same text and images.
		/// </summary>
		public RibbonItem Clone()
		{
			RibbonItem copy = (RibbonItem)System.Activator.CreateInstance(GetType());
			copy.Text = Text;
			copy.ToolTip = ToolTip;
			copy.SmallImage = SmallImage;
			copy.LargeImage = LargeImage;
			copy._qatSource = this;
			return copy;
		}

		/// <summary>
		/// Gets whether the item is a Quick Access Toolbar entry that stands for another item.
		/// </summary>
		[Browsable(false)]
		public bool IsDesignTimeClone
		{
			get { return _qatSource != null; }
		}

		/// <summary>
		/// Gets the elements that show the item: its own, and that of the item it stands for.
		/// </summary>
		public RibbonItemContext[] GetLinkedContexts()
		{
			if (_qatSource == null)
				return new RibbonItemContext[] { GetViewElement() };
			return new RibbonItemContext[] { _qatSource.GetViewElement(), GetViewElement() };
		}

		/// <summary>
		/// Cuts the link between a Quick Access Toolbar entry and the item it stands for.
		/// </summary>
		public void DetachFromQat()
		{
			_qatSource = null;
		}

		/// <summary>
		/// Removes the item's child items from the design surface before the item itself goes.
		/// </summary>
		public void ClearCollectionsOnDesignSurface(IDesignerContext context)
		{
			foreach (RibbonItemListKind kind in new RibbonItemListKind[] { RibbonItemListKind.Items, RibbonItemListKind.LeftPaneItems })
			{
				RibbonItemCollectionBase items = GetItems(kind);
				if (items == null || items.Count == 0)
					continue;
				foreach (RibbonItem child in items.GetReferences())
					child.ClearCollectionsOnDesignSurface(context);
				PropertyDescriptor pd = TypeDescriptor.GetProperties(this).Find(kind == RibbonItemListKind.Items ? "Items" : "LeftPaneItems", false);
				if (context.ChangePropertyValue(this, pd))
				{
					items.ClearAndDispose();
					context.CommitPropertyValue(this, pd);
				}
			}
		}

		protected override string DefaultText
		{
			get
			{
				string name = GetType().Name;
				return name.StartsWith("Ribbon") ? name.Substring(6) : name;
			}
		}

		/// <summary>
		/// Gets the item's preferred size in its container.
		/// </summary>
		internal virtual Size Measure(Graphics g, Font font, bool large)
		{
			Size text = string.IsNullOrEmpty(Text) ? Size.Empty : Size.Ceiling(g.MeasureString(Text, font));
			if (large)
				return new Size(System.Math.Max(text.Width + 6, 40), RibbonMetrics.LargeItemHeight);
			return new Size(22 + (text.Width > 0 ? text.Width + 2 : 0), RibbonMetrics.SmallItemHeight);
		}
	}

	/// <summary>
	/// What a kind of item may be moved to and hold at design time.
	/// </summary>
	public sealed class RibbonItemKind
	{
		private readonly Type _type;

		internal RibbonItemKind(Type type)
		{
			_type = type;
		}

		private bool Is<T>()
		{
			return typeof(T).IsAssignableFrom(_type);
		}

		/// <summary>
		/// Items that belong to the ribbon's frame stay where they are.
		/// </summary>
		public bool IsMovable()
		{
			return !(Is<RibbonQat>() || Is<RibbonConfigToolBar>() || Is<RibbonApplicationMenu>() || Is<RibbonQatGroupButton>());
		}

		/// <summary>
		/// Toolbars and toggle groups hold small items; a toggle group holds toggle buttons only;
		/// nothing holds a toolbar but a group or the status bar.
		/// </summary>
		public bool CanHost(RibbonItemKind kind)
		{
			if (kind.Is<RibbonItemContainer>() || !kind.IsMovable())
				return false;
			if (Is<RibbonToggleGroup>())
				return kind.Is<RibbonToggleButton>();
			if (Is<RibbonToolBar>())
				return !(kind.Is<RibbonGallery>() || kind.Is<RibbonProgressBar>() || kind.Is<RibbonTrackBar>() || kind.Is<RibbonControlHost>());
			if (Is<RibbonDropDownBase>() && !Is<RibbonComboBox>())
				return kind.Is<RibbonButton>() || kind.Is<RibbonSeparator>() || kind.Is<RibbonCheckBox>() || kind.Is<RibbonLabel>();
			return false;
		}
	}
}
