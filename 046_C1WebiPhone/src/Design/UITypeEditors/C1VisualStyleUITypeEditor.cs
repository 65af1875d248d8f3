/*
 * Drop-down designer editor for a control's VisualStyle property, offering embedded styles and
 * external style folders found on disk. EditValue finds the IC1ThemeSupport component, fills a
 * sorted list box, preselects the current style and shows the drop-down. A click in the list
 * writes VisualStyle and UseEmbeddedVisualStyles straight onto the component before EditValue
 * returns the chosen style name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.Reflection;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;

namespace C1.Web.iPhone.Design.UITypeEditors
{
	/// <summary>
	/// Summary description for C1VisualStyleUITypeEditor.
	/// </summary>
	public class C1VisualStyleUITypeEditor : UITypeEditor
	{
		#region ** fields
		internal IC1ThemeSupport themeSupport;
		private ITypeDescriptorContext _context;
		internal IWindowsFormsEditorService editorService;
		private ListBox _lBox;
		#endregion

		#region ** ctor

		public C1VisualStyleUITypeEditor()
		{
			this._lBox = new ListBox();
			this._lBox.BorderStyle = BorderStyle.None;
		}

		#endregion

		#region ** overrides

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// The designer's primary selection is tried first; the context instance is the
			// fallback.
			this.themeSupport = GetSelectedComponent(provider) as IC1ThemeSupport;
			if (this.themeSupport == null)
			{
				this.themeSupport = context.Instance as IC1ThemeSupport;
				if (this.themeSupport == null)
				{
					return value;
				}
			}
			this._context = context;

			// get an instance of DesignerHost 
			IDesignerHost host = (IDesignerHost)provider.GetService(typeof(IDesignerHost));
			this.editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

			this._lBox.Items.Clear();
			// Sorted, so embedded and external entries are mixed alphabetically by display text.
			this._lBox.Sorted = true;
			this._lBox.BorderStyle = BorderStyle.None;
			this._lBox.Click += new EventHandler(OnSelected);
			string[] styles = this.themeSupport.EmbeddedVisualStyles;
			if (styles != null)
			{
				for (int i = 0; i < styles.Length; i++)
				{
					// Embedded styles use the same text for display and value.
					VisualStyleItem item = new VisualStyleItem(styles[i], styles[i], VisualStylesLVItemType.Internal);
					this._lBox.Items.Add(item);
				}
			}
			// The trailing "/" is trimmed before the directory check and before
			// backslash-separated subpaths are appended.
			string visualStylePhysicalPath = Common.ResolvePhysicalPath((System.Web.UI.Control)this.themeSupport, this.themeSupport.VisualStylePath).TrimEnd("/".ToCharArray());
			if (System.IO.Directory.Exists(visualStylePhysicalPath))
			{
				foreach (string path in System.IO.Directory.GetDirectories(visualStylePhysicalPath))
				{
					string name = System.IO.Path.GetFileName(path);
					// A subfolder counts as an external style only if it holds <control type
					// name>\styles.css; folder "Blue" is then listed as "Blue (external)" with
					// value "Blue".
					string stylesPath = path + @"\" + Common.GetC1WebiPhoneControlType(this.themeSupport).Name + @"\styles.css";
					if (System.IO.File.Exists(stylesPath))
					{
						VisualStyleItem item = new VisualStyleItem(name + " (external)", name, VisualStylesLVItemType.External);
						this._lBox.Items.Add(item);
					}
				}
			}
			if (this._lBox.Items.Count > 0)
			{
				for (int i = 0; i < this._lBox.Items.Count; i++)
				{
					// Preselects the entry whose value equals the current style, so closing
					// without a click still returns that value.
					if (((VisualStyleItem)this._lBox.Items[i]).classValue == this.themeSupport.VisualStyle)
					{
						this._lBox.SelectedIndex = i;
						break;
					}
				}
				// No drop-down is shown when no styles were found; SelectedItem is then null and
				// the original value is returned.
				this.editorService.DropDownControl(this._lBox);
			}
			VisualStyleItem idx = (VisualStyleItem)this._lBox.SelectedItem;
			if (idx != null)
			{
				return idx.classValue;
			}
			return value;
		}

		internal ISite GetSite()
		{
			System.Web.UI.WebControls.WebControl ctl = (System.Web.UI.WebControls.WebControl)this.themeSupport;
			// First check the control's own property; return that if non-null
			if (ctl.Site != null)
				return ctl.Site;
			// Fall back to walking up the parent chain and return the first parent's "Site" property;
			// returns null if not found.
			System.Web.UI.Control parent = ctl.Parent;
			while (parent != null)
			{
				if (parent.Site != null) return parent.Site;
				else parent = parent.Parent;
			}
			return null;
		}

		internal static IComponent GetSelectedComponent(IServiceProvider serviceProvider)
		{
			try
			{
				ISelectionService selSvc = (ISelectionService)serviceProvider.GetService(typeof(ISelectionService));

				// Any failure, such as a missing selection service, makes this return null rather
				// than throw.
				return (IComponent)selSvc.PrimarySelection;
			}
			catch (Exception)
			{
				return null;
			}
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		private void OnSelected(object sender, EventArgs e)
		{
			ListBox lb = (ListBox)sender;
			if (lb.Items.Count > 0 && lb.SelectedItem != null)
			{
				VisualStyleItem item = (VisualStyleItem)lb.SelectedItem;
				// Setting through property descriptors, rather than direct assignment, writes both
				// properties by name; UseEmbeddedVisualStyles is true only for internal items.
				TypeDescriptor.GetProperties(typeof(IC1ThemeSupport))["VisualStyle"].SetValue(this.themeSupport, item.classValue);
				if (item.type == VisualStylesLVItemType.Internal)
				{
					TypeDescriptor.GetProperties(typeof(IC1ThemeSupport))["UseEmbeddedVisualStyles"].SetValue(this.themeSupport, true);
				}
				else
				{
					TypeDescriptor.GetProperties(typeof(IC1ThemeSupport))["UseEmbeddedVisualStyles"].SetValue(this.themeSupport, false);
				}
			}
			this.editorService.CloseDropDown();
		}

		#endregion
	}
}
