/*
 * Provides a design-time editor that opens a modal Chart2dDataEditor dialog for either one
 * ChartDataArray or a whole ChartDataSeries. EditValue chooses a setup method by the value's
 * runtime type. That method copies the series data out into editorColumn objects with localized
 * titles. When the dialog returns OK, the matching modify method copies each column's array back
 * into the series. The column order built during setup is what the modify step relies on.
 * Afterwards EditValue flags any open wizard form as changed and notifies the designer.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using C1.Util.Localization;

namespace C1.Win.C1Chart.Designer
{
	public class Chart2dDataTypeEditor : UITypeEditor
	{

		/// <summary>
		/// Fetched anew on every EditValue call. It is null if the provider offers no editor
		/// service, and in that case no dialog opens.
		/// </summary>
		private IWindowsFormsEditorService edSvc;
		public Chart2dDataTypeEditor()
		{
		
		}

		/// <summary>
		/// Without an instance this falls back to the base style, which for UITypeEditor is None,
		/// so no editor button is offered.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context!= null && context.Instance != null)
			{
				return UITypeEditorEditStyle.Modal;
			}
			return base.GetEditStyle(context);
		}
		/// <summary>
		/// Handed to every column as its Converter delegate, so the dialog can convert cell values
		/// through C1ChartDataConverter.
		/// </summary>
		private object Convert(object o, Type type)
		{
			C1ChartDataConverter cnv = new C1ChartDataConverter(o);
			return cnv.toObject(type);
		}
		/// <summary>
		/// Copies the data out converted to a fixed element type. A null copy becomes an empty
		/// array, so DataArray is never null.
		/// </summary>
		private editorColumn newEditorColumnFromType(string name, Type type, ChartDataArray cda)
		{
			editorColumn.holeChecker  hc = null;
			hc = new editorColumn.holeChecker( cda.IsHole);
			
			editorColumn.Converter cnv = new editorColumn.Converter(Convert);
			editorColumn c = new editorColumn(name, type, cda.Hole, hc,cnv);
			Object bla = cda.CopyDataOut(type);
			if (bla == null)
			{
				bla =  Array.CreateInstance(type, 0);
			}
			c.DataArray = (Array) bla;
			return c;
		}
		/// <summary>
		/// The column's element type is taken from the copied array itself. If nothing is copied,
		/// an empty array of the series array's DataType is used, because the editorColumn
		/// constructor throws on a non-array.
		/// </summary>
		private editorColumn newEditorColumnFromArray(string name, ChartDataArray cda)
		{
			editorColumn.holeChecker hc = null;
			hc = new editorColumn.holeChecker(cda.IsHole);
			object o = cda.CopyDataOut();
			if (o == null)
			{
				o = Array.CreateInstance(cda.DataType, 0);
			}
			editorColumn.Converter cnv = new editorColumn.Converter(Convert);
			return new editorColumn(name, o, cda.Hole, hc, cnv);
		}
	

		private void setupFromChartDataArray(object value, Chart2dDataEditor frm)
		{
			ChartDataArray cda = (ChartDataArray)value;
			frm.Text = cda.m_arrayIndex.ToString() + C1Localizer.GetString(" data for series: ") + cda.m_parent.Label;
			// For point data, the parent series' X and Y arrays are edited as two float columns
			// instead of the point array itself.
			if (cda.m_arrayIndex.Equals(ChartPointData._arrayIndexEnum.PointData))
			{
				editorColumn[] eca = new editorColumn[2];
				eca[0] = newEditorColumnFromType("X", typeof(float), cda.m_parent.X);
				eca[1] = newEditorColumnFromType("Y", typeof(float), cda.m_parent.Y);
				frm.editorColumnData = eca;
			}
			else
			{
				frm.editorColumnData = newEditorColumnFromArray(cda.m_arrayIndex.ToString(), cda);
			}
		}
		private void modifyChartDataArray(object value, Chart2dDataEditor frm)
		{
			editorColumn[] eca = (editorColumn[])frm.editorColumnData;
			ChartDataArray cda = (ChartDataArray)value;

			// This mirrors the setup branch: columns 0 and 1 go back to X and Y, in the order
			// setupFromChartDataArray created them.
			if (cda.m_arrayIndex.Equals(ChartPointData._arrayIndexEnum.PointData))
			{
				cda.m_parent.X.CopyDataIn(eca[0].DataArray);
				cda.m_parent.Y.CopyDataIn(eca[1].DataArray);
			}
			else
			{
				cda.CopyDataIn(eca[0].DataArray);
			}
		}

		private void setupFromChartDataSeries(object value, Chart2dDataEditor frm)
		{
			ChartDataSeries cds = (ChartDataSeries)value;
			Chart2DTypeEnum c2dt = cds._group.ChartType;

			editorColumn[] eca = null;
			frm.Text = c2dt.ToString() + C1Localizer.GetString(" data for series: ") + cds.Label;
			// The column count depends on chart type: 2 for XYPlot, Pie, Bar, Area, Radar and
			// Polar, 3 for Bubble and HiLo, and 5 for HiLoOpenClose and Candle. For any other type
			// eca stays null.
			switch (c2dt)
			{
				case Chart2DTypeEnum.XYPlot:
				case Chart2DTypeEnum.Pie:
				case Chart2DTypeEnum.Bar:
				case Chart2DTypeEnum.Area:
					eca = new editorColumn[2];
					eca[0] = newEditorColumnFromArray("X", cds.X);
					eca[1] = newEditorColumnFromArray("Y", cds.Y);
					break;
				case Chart2DTypeEnum.Radar:
					eca = new editorColumn[2];
					eca[0] = newEditorColumnFromArray("X(" + C1Localizer.GetString("Item")+ ")", cds.X);
					eca[1] = newEditorColumnFromArray("Y(" + C1Localizer.GetString("Radius")+ ")", cds.Y);
					break;
				case Chart2DTypeEnum.Polar:
					eca = new editorColumn[2];
					eca[0] = newEditorColumnFromArray("X(" + C1Localizer.GetString("Angle")+")", cds.X);
					eca[1] = newEditorColumnFromArray("Y(" + C1Localizer.GetString("Radius")+")", cds.Y);
					break;
				case Chart2DTypeEnum.Bubble:
					eca = new editorColumn[3];
					eca[0] = newEditorColumnFromArray("X", cds.X);
					eca[1] = newEditorColumnFromArray("Y", cds.Y);
					eca[2] = newEditorColumnFromArray("Y1", cds.Y1);
					break;
				case Chart2DTypeEnum.HiLo:
					eca = new editorColumn[3];
					eca[0] = newEditorColumnFromArray("X", cds.X);
					eca[1] = newEditorColumnFromArray("Y(" + C1Localizer.GetString("High")+")", cds.Y);
					eca[2] = newEditorColumnFromArray("Y1(" + C1Localizer.GetString("Low")+")", cds.Y1);
					break;
				case Chart2DTypeEnum.HiLoOpenClose:
				case Chart2DTypeEnum.Candle:
					eca = new editorColumn[5];
					eca[0] = newEditorColumnFromArray("X", cds.X);
					eca[1] = newEditorColumnFromArray("Y(" + C1Localizer.GetString("High")+")", cds.Y);
					eca[2] = newEditorColumnFromArray("Y1(" + C1Localizer.GetString("Low")+")", cds.Y1);
					eca[3] = newEditorColumnFromArray("Y2(" + C1Localizer.GetString("Open")+")", cds.Y2);
					eca[4] = newEditorColumnFromArray("Y3(" + C1Localizer.GetString("Close")+")", cds.Y3);
					break;
			}
			frm.editorColumnData = eca;
		}
		/// <summary>
		/// The column count decides which Y arrays are written back. For example, Bubble yields 3
		/// columns, so X, Y and Y1 are copied and Y2 and Y3 are left untouched.
		/// </summary>
		private void modifyChartDataSeries(object value, Chart2dDataEditor frm)
		{
			editorColumn[] eca = (editorColumn[])frm.editorColumnData;
			ChartDataSeries cds = (ChartDataSeries)value;
			int columns = eca.Length;
			cds.X.CopyDataIn(eca[0].DataArray);
			cds.Y.CopyDataIn(eca[1].DataArray);
			if (columns >= 3) cds.Y1.CopyDataIn(eca[2].DataArray);
			if (columns >= 4) cds.Y2.CopyDataIn(eca[3].DataArray);
			if (columns >= 5) cds.Y3.CopyDataIn(eca[4].DataArray);
		}
		/// <summary>
		/// Edits are applied in place on the series data, so the same value object is returned
		/// whether or not the dialog was accepted.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context,IServiceProvider provider, object value)
		{
			if (context != null && context.Instance != null&& provider != null)
			{
				edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (edSvc != null && value != null)
				{
					Chart2dDataEditor ef = new Chart2dDataEditor();
					if (value is ChartDataArray)
					{
						setupFromChartDataArray(value, ef);
					}
					else if( value is ChartDataSeries)
					{
						setupFromChartDataSeries(value, ef);
					}
					else
					{
						// Unsupported value types fail here, before any dialog is shown.
						throw(new Exception("Invalid datatype"));
					}
					DialogResult result = edSvc.ShowDialog(ef);
					// Any result other than OK leaves the series data unchanged.
					if (result == DialogResult.OK)
					{
						if (value is ChartDataArray)
						{
							modifyChartDataArray(value, ef);
							ChartDataArray cda = ((ChartDataArray)value);
							// The chart is reached through the parent series' group, and the
							// wizard flag is set only when a wizard form exists.
							C1Chart c1c = cda.m_parent._group._chart;
							if (c1c != null && c1c.m_wizForm != null)
							{
								c1c.m_wizForm.Changed = true;
							}
						}
						else if( value is ChartDataSeries)
						{
							modifyChartDataSeries(value, ef);
							ChartDataSeries cds = ((ChartDataSeries)value);
							C1Chart c1c = cds._group._chart;
							if (c1c != null && c1c.m_wizForm != null)
							{
								c1c.m_wizForm.Changed = true;
							}
						}
						// Raises the designer's component-changed notification, so the edit is
						// seen as a modification of the component.
						context.OnComponentChanged();
					}
				}
			}
			return value;
		}
	}

}
