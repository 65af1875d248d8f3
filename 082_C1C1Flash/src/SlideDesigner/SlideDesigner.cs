/*
 * Form for laying out a slide page: a design panel sized to the slide fills it above OK and
 * Cancel, with menus for the Header & Footer dialog, rulers, grid and alignment. The constructor
 * places the header, footer and page number; OnLoad reads the panel's settings and OnClosed writes
 * them back.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Util.Localization;

namespace C1.C1Flash.SlideDesigner
{
	/// <summary>
	/// The slide designer: the page of a <see cref="C1FlashSlide"/> in a design panel, with its
	/// header, footer and page number, which the Header &amp; Footer dialog turns on and off.
	/// </summary>
	internal class SlideDesigner : Form
	{
		internal UIElement _header = new UIElement();
		internal UIElement _footer = new UIElement();
		internal UIElement _pageNumber = new UIElement();

		private DesignPanel _panel;
		private MenuItem _rulersItem;
		private MenuItem _gridItem;
		private Container components = new Container();

		public SlideDesigner(C1FlashSlide slide)
		{
			InitializeComponent(new Size(slide.Width, slide.Height));
			C1Localizer.LocalizeForm(this, components);

			_header.Text = C1Localizer.GetString("Page Header");
			_footer.Text = C1Localizer.GetString("Page Footer");
			_pageNumber.Text = "1";
			// With reset true, the elements go to their default spots before the visible ones are
			// added.
			AddHeaderFooter(true);
		}

		private void InitializeComponent(Size pageSize)
		{
			_panel = new DesignPanel(pageSize);
			_panel.Dock = DockStyle.Fill;
			_panel.BackColor = Color.White;

			Button ok = new Button();
			ok.Text = "&OK";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(420, 8);
			Button cancel = new Button();
			cancel.Text = "&Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Location = new Point(510, 8);
			Panel buttons = new Panel();
			buttons.Dock = DockStyle.Bottom;
			buttons.Height = 40;
			buttons.Controls.AddRange(new Control[] { ok, cancel });

			_rulersItem = new MenuItem("Rulers", new EventHandler(OnRulers));
			_gridItem = new MenuItem("Show Grid", new EventHandler(OnGrid));
			Menu = new MainMenu(new MenuItem[] {
				new MenuItem("Options", new MenuItem[] {
					new MenuItem("Header && Footer...", new EventHandler(OnHeaderFooter)) }),
				new MenuItem("View", new MenuItem[] { _rulersItem, _gridItem }),
				new MenuItem("Align", new MenuItem[] {
					new MenuItem("Left", delegate { _panel.AliagnLeft(); }),
					new MenuItem("Center", delegate { _panel.AlignVCenter(); }),
					new MenuItem("Right", delegate { _panel.AliagnRight(); }),
					new MenuItem("Top", delegate { _panel.AliagnTop(); }),
					new MenuItem("Middle", delegate { _panel.AlignHCenter(); }),
					new MenuItem("Bottom", delegate { _panel.AliagnBottom(); }) }) });

			Controls.Add(_panel);
			Controls.Add(buttons);
			AcceptButton = ok;
			CancelButton = cancel;
			ClientSize = new Size(600, 450);
			Name = "SlideDesigner";
			Text = "C1FlashSlide Designer";
		}

		/// <summary>
		/// Shows the visible ones of the header, footer and page number on the page and takes the
		/// others off; with reset, first puts them back at the top, bottom and bottom right.
		/// </summary>
		internal void AddHeaderFooter(bool reset)
		{
			Size page = _panel.PageSize;
			if (reset)
			{
				_header.Location = new Point(10, 10);
				_header.Size = new Size(page.Width - 20, 20);
				_footer.Location = new Point(10, page.Height - 30);
				// For a 400×300 page, the footer runs from x 10 to 330 and the page number from
				// 340 to 390, both at y 270.
				_footer.Size = new Size(page.Width - 80, 20);
				_pageNumber.Location = new Point(page.Width - 60, page.Height - 30);
				_pageNumber.Size = new Size(50, 20);
			}
			foreach (UIElement element in new UIElement[] { _header, _footer, _pageNumber })
			{
				// Only a change of state touches the collection, so an element is never added
				// twice.
				bool shown = _panel.Elements.Contains(element);
				if (element.Visible && !shown)
					_panel.Elements.Add(element);
				else if (!element.Visible && shown)
					_panel.Elements.Remove(element);
			}
			_panel.Invalidate();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			_panel.LoadProperties();
			_rulersItem.Checked = _panel.ShowRuler;
			_gridItem.Checked = _panel.ShowGrid;
		}

		protected override void OnClosed(EventArgs e)
		{
			// This runs however the form closes, by OK or by Cancel.
			_panel.SaveProperties();
			base.OnClosed(e);
		}

		private void OnHeaderFooter(object sender, EventArgs e)
		{
			using (HeaderFooter dialog = new HeaderFooter(this))
				dialog.ShowDialog(this);
		}

		private void OnRulers(object sender, EventArgs e)
		{
			// The check mark flips and the same value goes to the panel, keeping both in step.
			_panel.ShowRuler = _rulersItem.Checked = !_rulersItem.Checked;
		}

		private void OnGrid(object sender, EventArgs e)
		{
			_panel.ShowGrid = _gridItem.Checked = !_gridItem.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
