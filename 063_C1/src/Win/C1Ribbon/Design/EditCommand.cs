/*
 * Base form for borderless floating property editors used at design time. Subclasses override
 * LoadValues, CanReset and ResetValues, and RefreshState calls them under an update lock;
 * properties are read and written by name through TypeDescriptor against the protected component
 * field. SetPropertyValue writes only when no update is in progress and the value has changed,
 * then refreshes the whole form. The form hides itself when it loses activation, unless a child
 * combo box has its list open, and it closes on Escape or through its owner-drawn close button. It
 * can be dragged by its caption. Attach must assign host before errors are reported or the form is
 * deactivated, because both paths go through host.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using C1.Util.Localization;
using C1.Util.Design;
using C1.Util.Design.Floaties;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// Base class for all floatie forms.
	/// </summary>
	internal class EditCommand : Form
	{
		#region Constants

		/// <summary>
		/// Opacity applied while the form is dragged by its caption; DragEnd restores it to 1.
		/// </summary>
		private const double dragOpacity = 0.7;

		#endregion

		#region Static Properties

		#endregion

		#region Private/Protected Fields

		#region Common Fields

		/// <summary>
		/// Assigned by Attach; used to report setter errors and to notify the design host when the
		/// form is deactivated.
		/// </summary>
		protected RibbonDesignContext host;
		/// <summary>
		/// The object whose properties are edited by name; when it is null, reads return null or
		/// false and writes and resets do nothing.
		/// </summary>
		protected IComponent component;
		/// <summary>
		/// Nesting counter for BeginUpdate/EndUpdate; IsUpdating is true while it is above zero.
		/// </summary>
		private int _updateLocked;
		#region Dragging Fields

		/// <summary>
		/// Last screen cursor position seen during a drag; each move offsets the form by the
		/// difference from this point.
		/// </summary>
		private Point dragCursor = Point.Empty;
		private DragState dragState;

		#endregion

		#region RestoreDropDown Fields
		/// <summary>
		/// True while a combo box on the form has its list dropped, so OnDeactivate does not hide
		/// the form when focus moves into that list.
		/// </summary>
		protected bool comboDropped;
		#endregion

		#region Lifetime Control Fields

		/// <summary>
		/// Set when closing starts, so deactivation, Escape and the close button do not try to hide
		/// or close the form again.
		/// </summary>
		protected bool isClosing;

		#endregion

		/// <summary>
		/// Pressed state of the close button; together with the hover flag below, it selects the
		/// colors used in btnClose_Paint.
		/// </summary>
		private bool isButtonCloseFocused;
		private bool isButtonCloseVisible;

		#endregion

		#region Controls

		private System.ComponentModel.IContainer components = null;
		protected System.Windows.Forms.Panel captionPanel;
		protected System.Windows.Forms.Panel contentPanel;
		protected System.Windows.Forms.LinkLabel resetLink;
		protected System.Windows.Forms.Label captionLabel;
		private Button btnClose;

		#endregion

		#endregion

		#region Ctor

		public EditCommand()
		{
			// Double buffering with all painting in WM_PAINT reduces flicker when the custom
			// caption button is redrawn.
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

			// designer
			InitializeComponent();

			// localization
			resetLink.Text = LocalizedStrings.GetString("Reset properties to default");
		}

		#endregion

		#region Public Methods

		internal virtual void Attach(RibbonDesignContext host)
		{
			this.host = host;
			// Places the reset link 21 pixels above the bottom of the content panel, because
			// subclasses resize that panel; a 76-pixel panel puts the link at y = 55.
			this.resetLink.Location = new Point(5, contentPanel.Height - 21);
			RefreshState();
			UpdateCaption();
		}

		/// <summary>
		/// Prefixes the current caption with the component's site name, for example "c1Ribbon1 -
		/// Visual Style"; unsited components keep the plain caption.
		/// </summary>
		internal virtual void UpdateCaption()
		{
			if (component != null && component.Site != null)
			{
				captionLabel.Text = string.Format("{0} - {1}", component.Site.Name, captionLabel.Text);
			}
		}

		#endregion

		#region Private/Protected Methods

		#region Update Helpers

		/// <summary>
		/// Loads the values and the reset link's enabled state under the update lock, so change
		/// handlers that call SetPropertyValue during loading do nothing.
		/// </summary>
		internal virtual void RefreshState()
		{
			BeginUpdate();
			LoadValues();
			resetLink.Enabled = CanReset();
			EndUpdate();
		}

		protected virtual void LoadValues()
		{
		}

		protected virtual bool CanReset()
		{
			return false;
		}

		protected virtual void ResetValues()
		{
		}

		/// <summary>
		/// Looks up the named property through TypeDescriptor; returns false if there is no
		/// component or no such property.
		/// </summary>
		protected bool CanResetProperty(string propertyName)
		{
			if (component != null)
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(component)[propertyName];
				if (prop != null)
				{
					return prop.CanResetValue(component);
				}
			}
			return false;
		}

		protected void ResetProperty(string propertyName)
		{
			if (component != null)
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(component)[propertyName];
				if (prop != null)
				{
					prop.ResetValue(component);
				}
			}
		}

		protected object GetPropertyValue(string propertyName)
		{
			if (component != null)
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(component)[propertyName];
				if (prop != null)
				{
					return prop.GetValue(component);
				}
			}
			return null;
		}

		/// <summary>
		/// Skips the write when there is no component, when an update is in progress, or when
		/// object.Equals finds the value unchanged. An InvalidOperationException from the setter is
		/// reported through host and leaves the form as it is; other exceptions propagate. After a
		/// successful write the form reloads so that every control shows the new state.
		/// </summary>
		protected void SetPropertyValue(string propertyName, object value)
		{
			if (component != null && !IsUpdating)
			{
				PropertyDescriptor prop = TypeDescriptor.GetProperties(component)[propertyName];
				if (prop != null && !object.Equals(prop.GetValue(component), value))
				{
					try
					{
						prop.SetValue(component, value);
					}
					catch (InvalidOperationException exc)
					{
						host.GetDesignHost().ReportError(exc);
						return;
					}
					RefreshState();
				}
			}
		}

		/// <summary>
		/// Sets a property on any component without the update-lock or equality checks; returns
		/// false after reporting the error when the setter throws InvalidOperationException.
		/// </summary>
		protected bool TrySetValue(Component comp, PropertyDescriptor prop, object value)
		{
			bool ok = false;
			try
			{
				prop.SetValue(comp, value);
				ok = true;
			}
			catch (InvalidOperationException exc)
			{
				host.GetDesignHost().ReportError(exc);
			}
			return ok;
		}

		/// <summary>
		/// Calls must be paired with EndUpdate; the methods are virtual so subclasses can add work
		/// around updates.
		/// </summary>
		protected virtual void BeginUpdate()
		{
			_updateLocked++;
		}

		protected virtual void EndUpdate()
		{
			_updateLocked--;
		}

		protected bool IsUpdating
		{
			get
			{
				return _updateLocked > 0;
			}
		}

		#endregion

		/// <summary>
		/// Always adds a thin window border; the popup style is added only once host is set, and
		/// CreateParams is read when the window handle is created.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// WS_BORDER
				cp.Style |= 0x800000;
				if (host != null)
				{
					// WS_POPUP
					cp.Style |= unchecked((int)0x80000000);
				}
				return cp;
			}
		}

		#region Lifetimes Control

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Hooks drop-down open and close on every combo box in the control tree after load;
			// OnClosed removes the same handlers.
			RemoveBorder3D(this.Controls);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			isClosing = true;
			base.OnClosing(e);
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			RestoreBorder3D(this.Controls);
		}

		/// <summary>
		/// When activation leaves the form, other than while it is closing or while a combo list is
		/// open, the form hides, clears its FloatieBase owner's InOwnerDropDown flag, and tells the
		/// design host before showing it.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			if (!isClosing && !comboDropped)
			{
				this.Hide();
				FloatieBase ow = this.Owner as FloatieBase;
				if (ow != null)
				{
					ow.InOwnerDropDown = false;
				}
				host.GetDesignHost().SetFloatieDeactivated();
				host.GetDesignHost().Show();
			}
			base.OnDeactivate(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Only a plain Escape with no modifier keys closes the form; KeyPreview lets the form
			// see the key before focused child controls.
			if (e.KeyCode == Keys.Escape && !e.Alt && !e.Control && !e.Shift)
			{
				e.Handled = true;
				if (!isClosing)
				{
					Close();
				}
			}
			base.OnKeyDown(e);
		}
		
		#endregion

		#region DropDown Handling

		/// <summary>
		/// Recurses into each control's children so nested combo boxes are found too.
		/// </summary>
		private void RemoveBorder3D(IEnumerable ctrlsEnum)
		{
			foreach (Control ctrl in ctrlsEnum)
			{
				ComboBox cb = ctrl as ComboBox;
				if (cb != null)
				{
					cb.DropDown += new EventHandler(DropDown);
					cb.DropDownClosed += new EventHandler(DropDownClosed);
				}
				RemoveBorder3D(ctrl.Controls);
			}
		}

		private void RestoreBorder3D(IEnumerable ctrlsEnum)
		{
			foreach (Control ctrl in ctrlsEnum)
			{
				ComboBox cb = ctrl as ComboBox;
				if (cb != null)
				{
					cb.DropDown -= new EventHandler(DropDown);
					cb.DropDownClosed -= new EventHandler(DropDownClosed);
				}
				RestoreBorder3D(ctrl.Controls);
			}
		}

		private void DropDown(object sender, EventArgs e)
		{
			comboDropped = true;
		}

		/// <summary>
		/// If another application is in the foreground when a combo list closes, the form closes
		/// instead of staying open.
		/// </summary>
		private void DropDownClosed(object sender, EventArgs e)
		{
			comboDropped = false;
			if (!ForegroundProcess.IsOwnProcessInForeground())
			{
				Close();
			}
		}

		#endregion

		#region Events Handling

		protected void OnResetLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			if (!IsUpdating)
			{
				ResetValues();
				RefreshState();
			}
		}

		/// <summary>
		/// Shows an open-file dialog filtered to image types and returns true with the loaded
		/// image; it returns false on cancel, or after an error message when the file cannot be
		/// read as an image.
		/// </summary>
		internal bool TryLoadImage(out Image image)
		{
			image = null;
			bool res = false;

			OpenFileDialog dlgOpenImage = new OpenFileDialog();
			dlgOpenImage.RestoreDirectory = false;
			dlgOpenImage.Filter = LocalizedStrings.GetString("Image Files(*.gif, *.jpg, *.jpeg, *.bmp, *.wmf, *.png)|*.gif;*.jpg;*.jpeg;*.bmp;*.wmf;*.png|All Files(*.*)|*.*");

			if (dlgOpenImage.ShowDialog() == DialogResult.OK)
			{
				Stream stream;
				if ((stream = dlgOpenImage.OpenFile()) != null)
				{
					try
					{
						image = Image.FromStream(stream);
						res = true;
					}
					catch
					{
						MessageBox.Show(LocalizedStrings.GetString("Invalid image file."),"",MessageBoxButtons.OK,MessageBoxIcon.Error);
					}
				}
			}
			return res;
		}
		#endregion

		#region Painting

		/// <summary>
		/// Draws an X from 7 rows of 2-by-1 rectangles along both diagonals, covering 8 by 7 pixels
		/// from (x, y); row 0 fills (x, y) and (x+6, y), and row 6 fills (x+6, y+6) and (x, y+6).
		/// </summary>
		public static void DrawCloseGlyph(Graphics graphics, Brush brush, int x, int y)
		{
			Rectangle rc = new Rectangle(0, 0, 2, 1);
			for (int i = 0; i < 7; i++)
			{
				rc.X = x + i;
				rc.Y = y + i;
				graphics.FillRectangle(brush, rc);
				rc.X = x + 6 - i;
				graphics.FillRectangle(brush, rc);
			}
		}

		private void DrawFloatieButton(Graphics graphics, Rectangle rcButton, Brush brsButton, Brush brsCross, Pen penBorder)
		{
			graphics.FillRectangle(brsButton, rcButton);
			// Centers the 8-by-7 glyph; for the 14-by-15 close button the offset is (3, 4).
			DrawCloseGlyph(graphics,
				brsCross,
				rcButton.Left + ((rcButton.Width - 8) / 2),
				rcButton.Top + ((rcButton.Height - 7) / 2));
			if (penBorder != null)
			{
				// Width and height are reduced by 1 so the right and bottom edges of the border
				// fall inside the button.
				graphics.DrawRectangle(penBorder,
					rcButton.Left,
					rcButton.Top,
					rcButton.Width - 1,
					rcButton.Height - 1);
			}
		}

		#endregion

		#region Button Close


		/// <summary>
		/// With the mouse away the button blends into the caption; on hover it gains a border, and
		/// while pressed its background switches to the inactive caption color.
		/// </summary>
		private void btnClose_Paint(object sender, PaintEventArgs e)
		{
			Pen penBorder = null;
			Brush brsButton = SystemBrushes.ActiveCaption;
			if (isButtonCloseVisible)
			{
				penBorder = SystemPens.ActiveCaptionText;
				if (isButtonCloseFocused)
				{
					brsButton = SystemBrushes.InactiveCaption;
				}
			}
			this.DrawFloatieButton(e.Graphics, btnClose.ClientRectangle, brsButton, SystemBrushes.ActiveCaptionText, penBorder);
		}

		private void btnClose_MouseEnter(object sender, EventArgs e)
		{
			isButtonCloseVisible = true;
			btnClose.Invalidate();
		}

		private void btnClose_MouseLeave(object sender, EventArgs e)
		{
			isButtonCloseVisible = false;
			btnClose.Invalidate();
		}

		private void btnClose_MouseDown(object sender, MouseEventArgs e)
		{
			isButtonCloseFocused = true;
			btnClose.Invalidate();
		}

		private void btnClose_MouseUp(object sender, MouseEventArgs e)
		{
			isButtonCloseFocused = false;
			btnClose.Invalidate();
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			if (!isClosing)
			{
				Close();
			}
		}

		#endregion

		#region Dragging Handling

		/// <summary>
		/// Records the cursor and enters Pending; the form moves only on a later mouse move, so a
		/// plain click changes neither opacity nor mouse capture.
		/// </summary>
		private void DragBegin()
		{
			if (dragState == DragState.Idle)
			{
				// saving drag data
				dragState = DragState.Pending;
				dragCursor = Cursor.Position;
			}
		}

		private void DragProcess()
		{
			if (dragState != DragState.Idle)
			{
				// if left mouse button have been released
				if (Control.MouseButtons != MouseButtons.Left)
				{
					// stop dragging
					DragEnd();
					return;
				}

				// starting dragging if it was not already started
				if (dragState == DragState.Pending)
				{
					dragState = DragState.Dragging;
					Opacity = dragOpacity;
					// Capturing the mouse routes later moves to the form's OnMouseMove when the
					// cursor leaves the caption.
					Capture = true;
				}

				// drag floatie
				Point newCurPos = Cursor.Position;
				// If the cursor moves from (100, 50) to (104, 47), the form moves by (4, -3).
				int dx = newCurPos.X - dragCursor.X;
				int dy = newCurPos.Y - dragCursor.Y;
				dragCursor = newCurPos;
				Point newLoc = this.Location;
				newLoc.Offset(dx, dy);
				this.Location = newLoc;
			}
		}

		private void DragEnd()
		{
			if (dragState != DragState.Idle)
			{
				Capture = false;
				if (Opacity != 1)
				{
					Opacity = 1;
				}
				dragCursor = Point.Empty;

				// drag ended
				dragState = DragState.Idle;
			}
		}

		private void panelCaption_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				DragBegin();
			}
		}

		private void panelCaption_MouseMove(object sender, MouseEventArgs e)
		{
			DragProcess();
		}

		private void panelCaption_MouseUp(object sender, MouseEventArgs e)
		{
			DragEnd();
		}

		/// <summary>
		/// A press on the form body ends any drag still in progress before normal handling.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			DragEnd();
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			DragProcess();
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			DragEnd();
		}

		#endregion

		#region InitializeComponent

		/// <summary>
		/// Idle means no drag; Pending means the button is down on the caption but has not moved;
		/// Dragging means the form follows the cursor.
		/// </summary>
		private enum DragState
		{
			Idle,
			Pending,
			Dragging
		}

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.captionPanel = new System.Windows.Forms.Panel();
			this.captionLabel = new System.Windows.Forms.Label();
			this.btnClose = new System.Windows.Forms.Button();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.resetLink = new System.Windows.Forms.LinkLabel();
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelCaption
			// 
			this.captionPanel.BackColor = System.Drawing.SystemColors.ActiveCaption;
			this.captionPanel.Controls.Add(this.captionLabel);
			this.captionPanel.Controls.Add(this.btnClose);
			this.captionPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.captionPanel.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.captionPanel.Location = new System.Drawing.Point(0, 0);
			this.captionPanel.Name = "panelCaption";
			this.captionPanel.Padding = new System.Windows.Forms.Padding(2);
			this.captionPanel.Size = new System.Drawing.Size(279, 19);
			this.captionPanel.TabIndex = 0;
			this.captionPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelCaption_MouseDown);
			this.captionPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelCaption_MouseMove);
			this.captionPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelCaption_MouseUp);
			// 
			// labFormCaption
			// 
			this.captionLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.captionLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.captionLabel.ForeColor = System.Drawing.SystemColors.ActiveCaptionText;
			this.captionLabel.Location = new System.Drawing.Point(2, 2);
			this.captionLabel.Name = "labFormCaption";
			this.captionLabel.Size = new System.Drawing.Size(261, 15);
			this.captionLabel.TabIndex = 2;
			this.captionLabel.Text = "FormCaption";
			this.captionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.captionLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelCaption_MouseDown);
			this.captionLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelCaption_MouseMove);
			this.captionLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelCaption_MouseUp);
			// 
			// btnClose
			// 
			this.btnClose.Dock = System.Windows.Forms.DockStyle.Right;
			this.btnClose.FlatAppearance.BorderSize = 0;
			this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnClose.Location = new System.Drawing.Point(263, 2);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(14, 15);
			this.btnClose.TabIndex = 0;
			this.btnClose.TabStop = false;
			this.btnClose.UseVisualStyleBackColor = false;
			this.btnClose.MouseLeave += new System.EventHandler(this.btnClose_MouseLeave);
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			this.btnClose.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnClose_MouseDown);
			this.btnClose.MouseEnter += new System.EventHandler(this.btnClose_MouseEnter);
			this.btnClose.Paint += new System.Windows.Forms.PaintEventHandler(this.btnClose_Paint);
			this.btnClose.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnClose_MouseUp);
			// 
			// panelContent
			// 
			this.contentPanel.Controls.Add(this.resetLink);
			this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.contentPanel.Location = new System.Drawing.Point(0, 19);
			this.contentPanel.Name = "panelContent";
			this.contentPanel.Size = new System.Drawing.Size(279, 239);
			this.contentPanel.TabIndex = 1;
			// 
			// linkResetToDefault
			// 
			this.resetLink.AutoSize = true;
			this.resetLink.Location = new System.Drawing.Point(3, 222);
			this.resetLink.Name = "linkResetToDefault";
			this.resetLink.Size = new System.Drawing.Size(137, 13);
			this.resetLink.TabIndex = 2;
			this.resetLink.TabStop = true;
			this.resetLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnResetLinkClicked);
			// 
			// BaseFloatieForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(279, 258);
			this.Controls.Add(this.contentPanel);
			this.Controls.Add(this.captionPanel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BaseFloatieForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "BaseFloatieForm";
			this.captionPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#endregion
	}
}
