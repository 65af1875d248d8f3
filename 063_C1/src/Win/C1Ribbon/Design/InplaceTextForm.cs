/*
 * Shows a borderless popup over a component and edits one of its string properties in place.
 * ShowEditor reads the property into the text box, sizes and places the form to the given bounds,
 * and shows it with all text selected. The edit ends when the form hides, either after Enter or
 * Escape or when it loses activation. On hiding, OnVisibleChanged writes the text back unless
 * Escape cancelled the edit or the value is unchanged. If nothing was written, it asks the
 * component's view element to reposition floaties, then invalidates the behavior service.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// InplaceTextForm is a borderless form that hosts a TextBox for
	/// in-place editing of a string property.
	/// </summary>
	internal class InplaceTextForm
		: Form
	{
		private RibbonDesignContext _helper;
		private Component _component;
		private PropertyDescriptor _propertyDescriptor;
		/// <summary>
		/// True only when Escape closed the editor; each ShowEditor resets it, so an earlier cancel
		/// does not block the next commit.
		/// </summary>
		private bool _cancelEdit;
		private IContainer components;
		private TextBox _textbox;

		public InplaceTextForm()
		{
			this.InitializeComponent();
		}

		public InplaceTextForm(RibbonDesignContext helper)
			: this()
		{
			_helper = helper;
		}

		public void ShowEditor(Component component, string propertyName, Rectangle bounds, Font font)
		{
			_component = component;
			// propertyName must name a property of the component; the descriptor is kept so
			// OnVisibleChanged can commit to the same property.
			_propertyDescriptor = TypeDescriptor.GetProperties(component).Find(propertyName, false);
			this._textbox.Text = _propertyDescriptor.GetValue(component) as string;
			this.Size = bounds.Size;
			this.Location = bounds.Location;
			this._textbox.Size = bounds.Size;
			this._textbox.Font = font;
			_cancelEdit = false;
			_helper.GetDesignHost().SetInplaceFormVisible(true);
			this.Show();
			this.BringToFront();
			this._textbox.SelectionStart = 0;
			this._textbox.SelectAll();
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Only a form built with a design context gets the popup style; the parameterless
				// constructor keeps the default window style.
				if (_helper != null)
					cp.Style |= unchecked((int)0x80000000); // WS_POPUP
				return cp;
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!this.Visible)
			{
				bool isPositionChanged = false;
				if (!_cancelEdit)
				{
					string newValue = _textbox.Text;
					// A null current value is compared as empty, so a null property with empty
					// text counts as unchanged and nothing is written.
					if (!string.Equals(_propertyDescriptor.GetValue(_component) as string ?? string.Empty, newValue))
					{
						_propertyDescriptor.SetValue(_component, newValue);
						isPositionChanged = true;
					}
				}
				if (!isPositionChanged)
				{
					// When value does not change, ComponentChanged would not be called by System.ComponentModel.Design.
					// Therefore, image position is not computed. Call FloatieForm explicitly.
					if (_component is RibbonButton)
						((RibbonButton)_component).GetViewElement().PositionFloaties();
					else if (_component is RibbonMenu)
						((RibbonMenu)_component).GetViewElement().PositionFloaties();
					else if (_component is RibbonGallery)
						((RibbonGallery)_component).GetViewElement().PositionFloaties();
					else if (_component is RibbonSplitButton)
						((RibbonSplitButton)_component).GetViewElement().PositionFloaties();
				}
				// Runs on every hide, whether the value was written, left unchanged or cancelled.
				_helper.GetBehaviorService().Invalidate();
			}
		}

		protected override void OnDeactivate(EventArgs e)
		{
			// Losing activation, for example after a click elsewhere, commits like Enter, because
			// _cancelEdit stays false.
			this.Hide();
			_helper.GetDesignHost().SetInplaceFormVisible(false);
			base.OnDeactivate(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if ((e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape))
			{
				// Only unmodified Return or Escape closes the editor. Suppressing the key press
				// keeps Return from inserting a newline, since the text box accepts returns and
				// KeyPreview routes keys to the form first.
				if (!e.Alt && !e.Control && !e.Shift)
				{
					_cancelEdit = (e.KeyCode == Keys.Escape); // escape key cancels edit
					this.Hide();
					_helper.GetDesignHost().SetInplaceFormVisible(false);
					e.SuppressKeyPress = true;
				}
			}
			base.OnKeyDown(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this._textbox = new TextBox();
			this.SuspendLayout();
			//
			// _textbox
			//
			this._textbox.AcceptsReturn = true;
			this._textbox.AcceptsTab = true;
			this._textbox.BorderStyle = BorderStyle.None;
			this._textbox.Location = new Point(0, 0);
			this._textbox.Name = "textBox";
			this._textbox.Size = new Size(2, 20);
			this._textbox.TabIndex = 0;
			this._textbox.WordWrap = false;
			//
			// InplaceTextForm
			//
			this.BackColor = SystemColors.Window;
			this.ClientSize = new Size(2, 3);
			this.ControlBox = false;
			this.Controls.Add(this._textbox);
			this.FormBorderStyle = FormBorderStyle.None;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InplaceTextForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
