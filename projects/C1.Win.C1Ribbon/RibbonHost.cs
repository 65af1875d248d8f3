using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using C1.Framework;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// What the ribbon and the status bar share: the element tree, the visual style, the image
	/// lists, templates and the link to the designer that edits them.
	/// </summary>
	public abstract class RibbonHost : XView, RibbonElement
	{
		private VisualStyle _visualStyle;
		private RibbonItemContext _hotItem;

		protected RibbonHost()
		{
			Font = new Font("Segoe UI", 8.25f);
		}

		[DefaultValue(VisualStyle.Office2007Blue)]
		public VisualStyle VisualStyle
		{
			get { return _visualStyle; }
			set { _visualStyle = value; Invalidate(); }
		}

		[DefaultValue(null)]
		public ImageList SmallImageList { get; set; }

		[DefaultValue(null)]
		public ImageList LargeImageList { get; set; }

		/// <summary>
		/// Gets the designer that edits the control, or null outside the designer.
		/// </summary>
		public IDesignerContext GetDesigner()
		{
			IDesignerHost host = Site == null ? null : (IDesignerHost)Site.GetService(typeof(IDesignerHost));
			return host == null ? null : host.GetDesigner(this) as IDesignerContext;
		}

		RibbonElement RibbonElement.GetParent()
		{
			return null;
		}

		ViewElement RibbonElement.GetViewElement()
		{
			return RootObject;
		}

		public abstract RibbonItemCollectionBase GetItems(RibbonItemListKind kind);

		RibbonHost RibbonElement.Owner
		{
			get { return this; }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			EnsureLayout();
			RibbonPainter painter = new RibbonPainter(_visualStyle, Font);
			painter.DrawBackground(e.Graphics, ClientRectangle);
			RootObject.PaintTree(e.Graphics, RootObject.LogicalBounds, painter);
		}

		/// <summary>
		/// Gets the element of the enabled item under a point that takes clicks (not a toolbar, nor
		/// the Quick Access Toolbar's bar), or null.
		/// </summary>
		private RibbonItemContext GetClickableItem(Point p)
		{
			for (ViewElement hit = HitTest(p); hit != null; hit = hit.GetParent())
			{
				RibbonItemContext context = hit as RibbonItemContext;
				if (context != null)
				{
					RibbonItem item = context.GetOwnerItem();
					return item is RibbonItemContainer || item is RibbonQat || !item.Enabled ? null : context;
				}
			}
			return null;
		}

		/// <summary>
		/// A left click goes to the item under the mouse; a Quick Access Toolbar entry passes it
		/// to the item it stands for.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			RibbonItemContext context = e.Button == MouseButtons.Left ? GetClickableItem(e.Location) : null;
			if (context != null)
			{
				RibbonItem item = context.GetOwnerItem();
				(item._qatSource ?? item).OnClick(EventArgs.Empty);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			RibbonItemContext context = GetClickableItem(e.Location);
			// labels and separators are not lit
			SetHotItem(context == null || context.GetOwnerItem() is RibbonLabel || context.GetOwnerItem() is RibbonSeparator ? null : context);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			SetHotItem(null);
		}

		/// <summary>
		/// Lights the item under the mouse and puts out the one it left.
		/// </summary>
		private void SetHotItem(RibbonItemContext context)
		{
			if (context == _hotItem)
				return;
			if (_hotItem != null)
				_hotItem.SetHot(false);
			_hotItem = context;
			if (context != null)
				context.SetHot(true);
		}

		/// <summary>
		/// Loads a template saved by <see cref="Save"/>; returns false for a file that is not one.
		/// </summary>
		public bool Load(string fileName)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(fileName);
				if (doc.DocumentElement == null || doc.DocumentElement.Name != TemplateElementName)
					return false;
				LoadTemplate(doc.DocumentElement);
				UpdateLayout();
				return true;
			}
			catch (XmlException)
			{
				return false;
			}
			catch (IOException)
			{
				return false;
			}
		}

		/// <summary>
		/// Saves the control's content as an XML template.
		/// </summary>
		public void Save(string fileName)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Indent = true;
			using (XmlWriter w = XmlWriter.Create(fileName, settings))
			{
				w.WriteStartElement(TemplateElementName);
				SaveTemplate(w);
				w.WriteEndElement();
			}
		}

		protected abstract string TemplateElementName { get; }

		protected abstract void SaveTemplate(XmlWriter writer);

		protected abstract void LoadTemplate(XmlNode node);
	}
}
