/*
 * Design-time support for a chart control that keeps a private C1Chart next to the designed
 * control and copies chart state between the two as a serialized string. Property filtering swaps
 * the control's chart-typed properties for designer properties that return the private chart's
 * objects, so property-grid edits land on that instance. Its ChartChanged event then pushes the
 * serialized chart into the control by reflection. The canUpdate flag blocks that push while the
 * designer itself copies size, colors or font into the private chart. Designer verbs open a
 * wizard, property pages, and load and save dialogs.
 */
using System;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using System.Drawing;

using C1.Win.C1Chart;
using C1.Util.Localization;

namespace C1.Win.C1Chart.Designer
{
	internal class ChartDesigner : C1.Util.Design.ControlDesigner
	{
		/// <summary>
		/// When false, ChartChanged from the private chart does not push into the control, which
		/// stops designer-driven edits from echoing back.
		/// </summary>
		private bool canUpdate = true;
		/// <summary>
		/// True only during InitializeNewComponent, so DesignerChart skips pulling state from the
		/// control and Control_Paint skips copying style.
		/// </summary>
		private bool _isNew = false;

		private C1Chart _chart = null;

		public override void InitializeNewComponent(IDictionary defaultValues)
		{
			// Pushes are suppressed while defaults are applied, then a single UpdateChart(true) at
			// the end sends the finished default chart to the control.
			canUpdate = false;
			_isNew = true;
			
			base.InitializeNewComponent(defaultValues);
			this.DesignerChart.BackColor = Control.BackColor;
			this.DesignerChart.ForeColor = Control.ForeColor;
			this.DesignerChart.ChartGroups[0]._setDefaultData();

			_isNew = false;
			canUpdate = true;
			UpdateChart(true);
		}

		protected override void PostFilterProperties(IDictionary properties)
		{
			base.PostFilterProperties(properties);

			// Keys are collected first because removing entries while enumerating the dictionary
			// would invalidate the enumerator.
			ArrayList rpath = new ArrayList();
			foreach (DictionaryEntry pv in properties)
			{
				PropertyDescriptor pd = pv.Value as PropertyDescriptor;
				if (pd != null)
				{
					if (pd.ComponentType.Name.StartsWith("C1Chart"))
						rpath.Add(pv.Key);
				}
			}
			foreach (object path in rpath)
			{
				properties.Remove(path);
			}

			// Each re-added property is bound to ChartDesigner, so the grid reads it through the
			// matching private getter below, which returns the private chart's object.
			AddProperty(properties, "ChartGroups", typeof(ChartGroups));
			AddProperty(properties, "ChartArea", typeof(Area));
			AddProperty(properties, "Header", typeof(Title));
			AddProperty(properties, "Footer", typeof(Title));
			AddProperty(properties, "Legend", typeof(Legend));
			AddProperty(properties, "ChartLabels", typeof(ChartLabels));
			AddProperty(properties, "Style", typeof(Style));

			// adjust Font property
			{
				PropertyDescriptor fontProp = properties["Font"] as PropertyDescriptor;
				if (fontProp != null)
				{
					ArrayList filteredAttrs = new ArrayList();
					for (int i = 0; i < fontProp.Attributes.Count; i++)
					{
						// Editor and type-converter attributes are dropped; every other attribute
						// is kept on the replacement Font property, which forwards to
						// Control.Font.
						if (!(fontProp.Attributes[i] is EditorAttribute) && !(fontProp.Attributes[i] is TypeConverterAttribute))
						{
							filteredAttrs.Add(fontProp.Attributes[i]);
						}
					}
					Attribute[] attrs = (Attribute[])filteredAttrs.ToArray(typeof(Attribute));

					properties.Remove("Font");
					properties["Font"] =
							TypeDescriptor.CreateProperty(typeof(ChartDesigner), "Font", typeof(Font), attrs);
				}
			}
		}

		protected override void PostFilterEvents(IDictionary events)
		{
			base.PostFilterEvents(events);
			if (events != null)
			{
				if (events.Contains("TextChanged"))
				{
					events.Remove("TextChanged");
				}
			}
		}

		private void AddProperty(IDictionary properties, string name, Type type)
		{
			Type t = typeof(C1Chart);
			// GetProperty matches both name and type; if C1Chart has no such property it returns
			// null and this line throws.
			object[] objs = t.GetProperty(name, type).GetCustomAttributes(true);
			Attribute[] a = new Attribute[objs.Length];
			for (int i = 0; i < objs.Length; i++)
			{
				a[i] = (Attribute)objs[i];
			}
			properties[name] = TypeDescriptor.CreateProperty(typeof(ChartDesigner), name, type, a);
		}

		private ChartGroups ChartGroups { get { return DesignerChart.ChartGroups; } }
		private Area ChartArea { get { return DesignerChart.ChartArea; } }
		private Title Header { get { return DesignerChart.Header; } }
		private Title Footer { get { return DesignerChart.Footer; } }
		private Legend Legend { get { return DesignerChart.Legend; } }
		private ChartLabels ChartLabels { get { return DesignerChart.ChartLabels; } }
		private Style Style { get { return DesignerChart.Style; } }
		private Font Font { get { return Control.Font; } set { Control.Font = value; } }

		/// <summary>
		/// true serializes the private chart and invokes the control's LoadChartFromString by
		/// reflection; false reads the control's SaveChartToString into the private chart. If the
		/// method is not found, nothing happens.
		/// </summary>
		private void UpdateChart(bool fromDesigner)
		{
			if (Control == null) return;

			if (fromDesigner)
			{
				MethodInfo mi = Control.GetType().GetMethod("LoadChartFromString");
				if (mi != null)
				{
					DesignerChart.GetImage();				

					string chartText = DesignerChart.SaveChartToString();

					// The license token is read before loading and written back afterwards, so the
					// control keeps the same LicenseToken across the load.
					string token = null;
					UpdateControlLicense(ref token, false);

					mi.Invoke(Control, new object[] { chartText });

					UpdateControlLicense(ref token, true);
				}
			}
			else
			{
				// An empty Type array selects the parameterless overload, matching the null
				// argument list passed to Invoke.
				MethodInfo mi = Control.GetType().GetMethod("SaveChartToString", new Type[0]);
				if (mi != null)
				{
					DesignerChart.Size = Control.Size;

					string chartText = (string)mi.Invoke(Control, null);
				
					DesignerChart.LoadChartFromString(chartText);
				}
			}
		}

		/// <summary>
		/// When doset is false the token is read into the ref argument; when true it is written
		/// back. A missing property throws a plain Exception.
		/// </summary>
		private void UpdateControlLicense(ref string token, bool doset)
		{
			// looking for property
			Type type = Control.GetType();
			PropertyInfo pi = type.GetProperty("LicensingInformation");
			if (pi == null)
				throw new Exception("Can't find 'LicensingInformation' property in control.");

			// get value
			object obj = pi.GetValue(Control, null);

			pi = obj.GetType().GetProperty("LicenseToken", typeof(string));
			if (pi == null)
				throw new Exception("Can't find 'LicenseToken' property in 'LicensingInformation' object.");

			// set or get license
			if (doset)
			{
				// set
				pi.SetValue(obj, token, null);
			}
			else
			{
				// get
				token = (string)pi.GetValue(obj, null);
			}
		}

		private C1Chart DesignerChart
		{
			get
			{
				// UpdateChart(false) below reads DesignerChart again, but _chart is already
				// assigned by then, so the getter does not recurse.
				if (_chart == null)
				{
					_chart = new C1Chart();
					if (!_isNew)
					{
						UpdateChart(false);
					}
					// Subscribing after the initial load means that load does not trigger a push
					// back into the control.
					_chart.ChartChanged += new EventHandler(_chart_ChartChanged);

					if (Control != null)
					{
						Control.SizeChanged += new EventHandler(Control_SizeChanged);
						Control.Paint += new PaintEventHandler(Control_Paint);
					}
				}
				return _chart;
			}
		}

		private void Control_Paint(object sender, PaintEventArgs e)
		{
			if (Control != null && !_isNew)
			{
				// canUpdate is cleared so copying the control's colors and font does not push back
				// into the control.
				canUpdate = false;
				this.DesignerChart.Style.ForeColor = Control.ForeColor;
				this.DesignerChart.Style.BackColor = Control.BackColor;
				this.DesignerChart.Style.Font = Control.Font;				
				canUpdate = true;
			}
		}

		private void Control_SizeChanged(object sender, EventArgs e)
		{
			if (Control != null)
			{
				canUpdate = false;
				DesignerChart.Size = Control.Size;
				canUpdate = true;
			}
		}

		private void _chart_ChartChanged(object sender, EventArgs e)
		{
			if (canUpdate)
			{
				UpdateChart(true);
			}
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				if (_chart != null)
				{
					// A new delegate for the same method and target compares equal, so this
					// removes the earlier subscription.
					_chart.ChartChanged -= new EventHandler(_chart_ChartChanged);
					_chart.Dispose();
				}
			}
		}

		private void TryRaiseComponentChanged()
		{
			// Failures while raising the change notification are ignored.
			try
			{
				RaiseComponentChanged(null, null, null);
			}
			catch (Exception)
			{
			}
		}

		private void doWizard(object sender, EventArgs e)
		{
			// A C1Chart control is edited directly; any other control type is edited through the
			// private chart.
			C1Chart chart = null;
			if (Control is C1Chart)
				chart = (C1Chart)Control;
			else
				chart = DesignerChart;

			if (!CanChange(chart))
				throw new InvalidOperationException();
			if (ChartDesigner.RunWizard(chart) == DialogResult.OK)
			{
				UpdateChart(true);
				TryRaiseComponentChanged();
			}
		}

		/// <summary>
		/// Only checks when the chart is sited in a designer host; an InvalidOperationException
		/// from RaiseComponentChanging means the component may not be changed.
		/// </summary>
		private bool CanChange(C1Chart chart)
		{
			bool res = true;
			if (chart.Site != null)
			{
				IDesignerHost host = (IDesignerHost)chart.Site.GetService(typeof(IDesignerHost));
				if (host != null)
				{
					try
					{
						RaiseComponentChanging(null);
					}
					catch (InvalidOperationException)
					{
						res = false;
					}
				}
			}
			return res;
		}

		private void doPropPages(object sender, EventArgs e)
		{
			C1Chart chart = null;
			if (Control is C1Chart)
				chart = (C1Chart)Control;
			else
				chart = DesignerChart;

			if (!CanChange(chart))
				throw new InvalidOperationException();
			if (ChartDesigner.RunPropPages(chart)== DialogResult.OK)
			{
				UpdateChart(true);
				TryRaiseComponentChanged();
			}
		}

		private void doLoad(object sender, EventArgs e)
		{
			C1Chart chart = null;
			if (Control is C1Chart)
				chart = (C1Chart)Control;
			else
				chart = DesignerChart;

			if (!CanChange(chart))
				throw new InvalidOperationException();

			OpenFileDialog openFileDialog = new OpenFileDialog();
			// FilterIndex is 1-based, so 1 preselects the first filter pair.
			openFileDialog.FilterIndex = 1;
			openFileDialog.RestoreDirectory = true;
			openFileDialog.Filter = C1Localizer.GetString("Chart xml files(*.chart2dxml)|*.chart2dxml|All files (*.*)|*.*");
			openFileDialog.Title = C1Localizer.GetString("Load chart description from file");
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				chart.LoadChartFromFile(openFileDialog.FileName);
				TryRaiseComponentChanged();
			}
		}

		private void doSave(object sender, EventArgs e)
		{
			C1Chart chart = null;
			if (Control is C1Chart)
				chart = (C1Chart)Control;
			else
				chart = DesignerChart;

			// Saving only writes a file, so this handler does not call CanChange or raise a change
			// notification.
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.FilterIndex = 1;
			saveFileDialog.RestoreDirectory = true;
			saveFileDialog.Filter = C1Localizer.GetString("Chart xml files(*.chart2dxml)|*.chart2dxml|All files (*.*)|*.*");
			saveFileDialog.Title = C1Localizer.GetString("Save chart description to file");
			if (saveFileDialog.ShowDialog() == DialogResult.OK)
			{
				chart.SaveChartToFile(saveFileDialog.FileName);
			}
		}

		/// <summary>
		/// Repainting is off while the wizard runs. Cancelling restores the saved state, but if the
		/// wizard reports Changed the result becomes OK anyway. The finally block clears m_wizForm
		/// even when an exception escapes.
		/// </summary>
		public static DialogResult RunWizard(C1Chart chart)
		{
			try
			{
				ChartWizardForm form = new ChartWizardForm();
				chart.Repaint = false;
				ChartWizard wiz = new ChartWizard(chart);
				chart.m_wizForm = form;
				DialogResult res = form.RunWizard(wiz);
				if (res != DialogResult.OK)
				{
					wiz.RestoreState();
				}
				chart.Repaint = true;
				if (wiz.Changed)
				{
					res = DialogResult.OK;
				}
				return res;
			}
			finally
			{
				chart.m_wizForm = null;
			}
		}

		/// <summary>
		/// Same sequence as RunWizard, but the form opens its property pages.
		/// </summary>
		public static DialogResult RunPropPages(C1Chart chart)
		{
			try
			{
				ChartWizardForm form = new ChartWizardForm();
				chart.Repaint = false;
				ChartWizard wiz = new ChartWizard(chart);
				chart.m_wizForm = form;
				DialogResult res = form.RunPropPages(wiz);
				if (res != DialogResult.OK)
				{
					wiz.RestoreState();
				}
				chart.Repaint = true;
				if (wiz.Changed)
				{
					res = DialogResult.OK;
				}
				return res;
			}
			finally
			{
				chart.m_wizForm = null;
			}
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Each verb's text goes through C1Localizer before it is shown in the designer.
			this.Verbs.Add(new DesignerVerb(C1Localizer.GetString("Chart Wizard... "),  new EventHandler(doWizard)));
			this.Verbs.Add(new DesignerVerb(C1Localizer.GetString("Load Chart... "),    new EventHandler(doLoad)));
			this.Verbs.Add(new DesignerVerb(C1Localizer.GetString("Save Chart... "),    new EventHandler(doSave)));
			this.Verbs.Add(new DesignerVerb(C1Localizer.GetString("Chart Properties... "), new EventHandler(doPropPages)));	
		}

		/// <summary>
		/// Raises a component-changed notification through TryRaiseComponentChanged, so any error
		/// is ignored.
		/// </summary>
		protected void ChartChanged(object sender, EventArgs e)
		{
			TryRaiseComponentChanged();
		}
	}
}
