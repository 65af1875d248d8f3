/*
 * A design-time dialog where the user picks or types the full name of a RibbonControlHost
 * subclass. The constructor fills the combo box by scanning every loaded assembly. When the dialog
 * is closed with OK, the FormClosing handler checks the text and resolves it through the
 * designer's ITypeResolutionService. It stores the type and its constructor and, unless in update
 * mode, creates the component through the designer host. A failed check shows a warning and keeps
 * the dialog open, and callers read the results through the getters after ShowDialog returns.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;

using C1.Win.C1Ribbon;
using C1.Win.C1Ribbon.Design;

namespace C1.Win.C1Ribbon.Design
{
	internal class ControlHostTypeDialog : Form
	{
		/// <summary>
		/// Designer host that supplies the type resolution service and creates the component; only
		/// the internal constructor sets it.
		/// </summary>
		IDesignerHost host;
		/// <summary>
		/// Results filled in by the closing handler and read by the three getters; they stay null
		/// until an OK close passes the checks that set them.
		/// </summary>
		RibbonControlHost instance;
		Type type;
		ConstructorInfo ci;
		/// <summary>
		/// When true, the closing handler resolves and checks the type but creates no component, so
		/// GetCreatedHost stays null.
		/// </summary>
		bool m_update;

		private IContainer components;
		private Label label1;
		private ComboBox classesComboBox;
		private Button btnOK;
		private Button btnCancel;

		public ControlHostTypeDialog()
		{
			InitializeComponent();
			label1.Text = C1.Util.Localization.LocalizedStrings.GetString("The class name of a RibbonControlHost to be added:");
			btnOK.Text = C1.Util.Localization.LocalizedStrings.GetString("OK");
			btnCancel.Text = C1.Util.Localization.LocalizedStrings.GetString("Cancel");
			this.Text = C1.Util.Localization.LocalizedStrings.GetString("Adding RibbonControlHost");
		}

		internal ControlHostTypeDialog(IDesignerHost host, bool update) : this()
		{
			this.host = host;
			m_update = update;

            Font = SystemFonts.MessageBoxFont;
			ComboBox.ObjectCollection items = classesComboBox.Items;
			// Only assemblies already loaded into the current domain are scanned, so other types
			// are absent from the list but can still be typed as text.
			Assembly[] assemblies = Thread.GetDomain().GetAssemblies();
			for (int i = 0; i < assemblies.Length; i++)
            {
                try
                {
					// GetTypes can throw, for example when some types fail to load; the empty
					// catch then skips that whole assembly and the scan moves on to the next.
					Type[] types = assemblies[i].GetTypes();
					foreach (Type type in types)
					{
						if (type.IsSubclassOf(typeof(RibbonControlHost)))
						{
							// Only subclasses with a public parameterless constructor are listed,
							// the same test the closing handler applies; Contains keeps a full
							// name from being added twice.
							ConstructorInfo ci = type.GetConstructor(new Type[0]);
							string tn = type.ToString();
							if (ci != null && !items.Contains(tn))
							{
								items.Add(tn);
							}
						}
					}
				}
				catch
				{
				}
            }
		}

		internal RibbonControlHost GetCreatedHost()
		{
			return instance;
		}

		internal Type GetSelectedType()
		{
			return type;
		}

		internal ConstructorInfo GetSelectedConstructor()
		{
			return ci;
		}

		void ControlHostForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A Cancel close skips every check; each failed check below shows a warning and sets
			// e.Cancel, so the user can correct the name and try again.
			if (DialogResult == DialogResult.OK)
			{
				string typeName = classesComboBox.Text;
				if (typeName.Length == 0)
				{
					Cancel(e, C1.Util.Localization.LocalizedStrings.GetString("The class name can't be empty."));
					return;
				}
				// A name without a dot, such as "MyHost", is rejected before lookup, while
				// "MyApp.MyHost" goes on to the resolver.
				if (typeName.IndexOf('.') < 0)
				{
					Cancel(e, C1.Util.Localization.LocalizedStrings.GetString("The class name must include the namespace."));
					return;
				}
                ITypeResolutionService tr =
                  (ITypeResolutionService)host.GetService(typeof(ITypeResolutionService));
				if (tr == null)
				{
					Cancel(e, C1.Util.Localization.LocalizedStrings.GetString("The ITypeResolutionService is not available."));
					return;
				}
                // The first lookup is case-sensitive, and the case-insensitive retry runs only if
                // it finds nothing, so "myapp.myhost" can still resolve to MyApp.MyHost.
                type = tr.GetType(typeName, false, false);
                if (type == null)
                {
					type = tr.GetType(typeName, false, true);
                }
                if (type == null)
				{
					Cancel(e, string.Format(C1.Util.Localization.LocalizedStrings.GetString("The specified type not found:\n{0}"), typeName));
					return;
                }
				// IsSubclassOf is false for RibbonControlHost itself, so only derived types pass.
				if (!type.IsSubclassOf(typeof(RibbonControlHost)))
				{
					Cancel(e, C1.Util.Localization.LocalizedStrings.GetString("The specified type does not derive from RibbonControlHost."));
					return;
				}
                ci = type.GetConstructor(new Type[0]);
				if (ci == null)
				{
					Cancel(e, C1.Util.Localization.LocalizedStrings.GetString("The specified type hasn't got a public constructor without parameters."));
					return;
				}
				// Any exception from CreateComponent leaves instance null, yet the dialog still
				// closes with OK.
				if (!m_update) 
				{
					try
					{
						instance = (RibbonControlHost)host.CreateComponent(type);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Shows msg as a warning under the dialog's title, then cancels the close.
		/// </summary>
		void Cancel(FormClosingEventArgs e, string msg)
		{
			MessageBox.Show(msg, C1.Util.Localization.LocalizedStrings.GetString("Adding RibbonControlHost"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			e.Cancel = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.classesComboBox = new ComboBox();
			this.btnOK = new Button();
			this.btnCancel = new Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(10, 13);
			this.label1.Name = "label1";
			this.label1.Size = new Size(254, 13);
			this.label1.TabIndex = 0;
			// 
			// classesComboBox
			// 
			this.classesComboBox.FormattingEnabled = true;
			this.classesComboBox.Location = new Point(12, 38);
			this.classesComboBox.Name = "classesComboBox";
			this.classesComboBox.Size = new Size(333, 21);
			this.classesComboBox.TabIndex = 1;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = DialogResult.OK;
			this.btnOK.Location = new Point(189, 76);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(270, 76);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// ControlHostForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(357, 111);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.classesComboBox);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ControlHostForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.FormClosing += new FormClosingEventHandler(this.ControlHostForm_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
