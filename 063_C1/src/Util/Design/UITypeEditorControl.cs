/*
 * Lets a UITypeEditor edit a value from a combo box. Opening the box posts RunEditor, which closes
 * the list and calls EditValue with this control as both context and service provider. The editor
 * shows its control through DropDownControl, which pumps messages until the drop-down hides, or
 * shows its form through ShowDialog, so EditValue returns only when the user is done. The result
 * goes through Value, which refreshes the box's single item and raises ValueChanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace C1.Util.Design
{
	/// <summary>
	/// A combo box that edits its <see cref="Value"/> with a UITypeEditor: opening the box runs the
	/// editor, which shows its drop-down or dialog through this control.
	/// </summary>
	internal class UITypeEditorControl : ComboBox, IWindowsFormsEditorService, ITypeDescriptorContext
	{
		private UITypeEditor _editor;
		private object _value;
		/// <summary>
		/// Set only while DropDownControl is showing a control, so CloseDropDown does nothing at
		/// other times.
		/// </summary>
		private ToolStripDropDown _dropDown;

		public UITypeEditorControl(UITypeEditor editor, bool ownerDraw)
		{
			_editor = editor;
			if (ownerDraw)
				DrawMode = DrawMode.OwnerDrawFixed;
			Items.Add(string.Empty);
			SelectedIndex = 0;
		}

		[Browsable(false), DefaultValue(null)]
		public UITypeEditor Editor
		{
			get { return _editor; }
			set { _editor = value; }
		}

		[Browsable(false), DefaultValue(null)]
		public object Value
		{
			get { return _value; }
			set
			{
				_value = value;
				// The single item added in the constructor holds the value's text; ValueChanged is
				// raised even when the new value equals the old one.
				Items[0] = GetValueAsString();
				Invalidate();
				OnValueChanged(EventArgs.Empty);
			}
		}

		public event EventHandler ValueChanged;

		protected virtual void OnValueChanged(EventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		/// <summary>
		/// Gets the text the box shows for the value.
		/// </summary>
		protected virtual string GetValueAsString()
		{
			return _value == null ? string.Empty : TypeDescriptor.GetConverter(_value).ConvertToString(_value);
		}

		/// <summary>
		/// The combo box's own list is not shown; the editor runs instead, once the list has closed.
		/// </summary>
		protected override void OnDropDown(EventArgs e)
		{
			base.OnDropDown(e);
			if (_editor != null)
				BeginInvoke(new MethodInvoker(RunEditor));
		}

		private void RunEditor()
		{
			DroppedDown = false;
			Value = _editor.EditValue(this, this, _value);
		}

		#region IWindowsFormsEditorService

		void IWindowsFormsEditorService.DropDownControl(Control control)
		{
			_dropDown = new ToolStripDropDown();
			ToolStripControlHost host = new ToolStripControlHost(control);
			host.AutoSize = false;
			host.Size = new Size(Math.Max(Width, control.Width), control.Height);
			_dropDown.Items.Add(host);
			_dropDown.Show(this, 0, Height);
			while (_dropDown.Visible)
				Application.DoEvents();
			// Removing the host before disposing the drop-down keeps the editor's control from
			// being disposed with it, since the editor still reads that control afterwards, as
			// FlagsEnumEditor reads CheckedItems.
			_dropDown.Items.Clear();
			_dropDown.Dispose();
			_dropDown = null;
		}

		void IWindowsFormsEditorService.CloseDropDown()
		{
			if (_dropDown != null)
				_dropDown.Close();
		}

		DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
		{
			return dialog.ShowDialog(this);
		}

		#endregion

		#region ITypeDescriptorContext

		IContainer ITypeDescriptorContext.Container
		{
			get { return Site == null ? null : Site.Container; }
		}

		object ITypeDescriptorContext.Instance
		{
			get { return this; }
		}

		PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
		{
			get { return TypeDescriptor.GetProperties(this)["Value"]; }
		}

		bool ITypeDescriptorContext.OnComponentChanging()
		{
			return true;
		}

		void ITypeDescriptorContext.OnComponentChanged()
		{
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			// Other services come from the control's site through Component.GetService, which
			// gives null when there is no site.
			if (serviceType == typeof(IWindowsFormsEditorService) || serviceType == typeof(ITypeDescriptorContext))
				return this;
			return GetService(serviceType);
		}

		#endregion
	}

	/// <summary>
	/// Edits a [Flags] enum value with a checked list of its flags.
	/// </summary>
	internal class FlagsEnumEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (service == null || value == null || !value.GetType().IsEnum)
				return value;
			Type type = value.GetType();
			long current = Convert.ToInt64(value);
			using (CheckedListBox list = new CheckedListBox())
			{
				list.CheckOnClick = true;
				list.BorderStyle = BorderStyle.None;
				foreach (object flag in Enum.GetValues(type))
				{
					long bits = Convert.ToInt64(flag);
					// Zero members are not listed, and a member is checked only when all its bits
					// are set. For Read = 1, Write = 2, ReadWrite = 3 and a value of 1, only Read
					// is checked; for a value of 3, all three are.
					if (bits != 0)
						list.Items.Add(flag, (current & bits) == bits);
				}
				// Fits the list to its items plus four pixels, with at least one row and at most
				// 200 pixels: five items of 13 pixels give 69.
				list.Height = Math.Min(list.ItemHeight * Math.Max(list.Items.Count, 1) + 4, 200);
				service.DropDownControl(list);
				long result = 0;
				// Checked members are ORed together, so a composite left checked keeps all its
				// bits even if one of its parts was unchecked.
				foreach (object flag in list.CheckedItems)
					result |= Convert.ToInt64(flag);
				return Enum.ToObject(type, result);
			}
		}
	}
}
