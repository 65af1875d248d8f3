using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using C1.Util.Localization;

namespace C1.Shared.Design.C1Gauge
{
	/// <summary>
	/// Gallery of the gauges that a C1Gauge can hold: the user picks the kind of gauge, then one of
	/// its templates, and gets a new gauge loaded from that template.
	/// </summary>
	internal class GaugeGalleryForm : Form
	{
		private static readonly Type[] GaugeTypes = new Type[] { typeof(RadialGauge), typeof(LinearGauge) };

		private ListBox kindList;

		public GaugeGalleryForm()
		{
			this.Text = ControlLocalizer.GetText("Add New Gauge");
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(260, 150);

			this.kindList = new ListBox();
			this.kindList.Bounds = new Rectangle(8, 8, 244, 100);
			this.kindList.IntegralHeight = false;
			foreach (Type type in GaugeTypes)
			{
				this.kindList.Items.Add(type.Name);
			}
			this.kindList.SelectedIndex = 0;
			this.kindList.DoubleClick += delegate { this.DialogResult = DialogResult.OK; };

			Button okButton = new Button();
			okButton.Text = ControlLocalizer.GetText("OK");
			okButton.Bounds = new Rectangle(96, 118, 75, 23);
			okButton.DialogResult = DialogResult.OK;
			Button cancelButton = new Button();
			cancelButton.Text = ControlLocalizer.GetText("Cancel");
			cancelButton.Bounds = new Rectangle(177, 118, 75, 23);
			cancelButton.DialogResult = DialogResult.Cancel;

			this.Controls.AddRange(new Control[] { this.kindList, okButton, cancelButton });
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
		}

		/// <summary>
		/// Gets the kind of gauge that is selected in the list.
		/// </summary>
		internal Type SelectedType
		{
			get { return GaugeTypes[Math.Max(this.kindList.SelectedIndex, 0)]; }
		}

		/// <summary>
		/// Lets the user pick a kind of gauge and one of its templates; returns the new gauge loaded
		/// from the template (created through the host when there is one), or null when cancelled.
		/// </summary>
		internal static GaugeBase SelectGauge(IDesignerHost host)
		{
			Type type;
			using (GaugeGalleryForm form = new GaugeGalleryForm())
			{
				if (form.ShowDialog() != DialogResult.OK)
				{
					return null;
				}
				type = form.SelectedType;
			}
			ElementSide kind = type == typeof(RadialGauge) ? ElementSide.End : ElementSide.Fill;
			XmlDocument template = GaugeTemplateForm.ShowTemplateDialog(kind, type.Name);
			if (template == null)
			{
				return null;
			}
			GaugeBase gauge = host != null ? (GaugeBase)host.CreateComponent(type) : (GaugeBase)Activator.CreateInstance(type);
			gauge.Load(template);
			return gauge;
		}
	}
}
