using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using C1.Util.Localization;

namespace C1.Win.C1Chart.Designer
{
	public class Chart2dDataEditor : System.Windows.Forms.Form
	{
		#region Private member data
		private System.Windows.Forms.DataGrid dataGrid1;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.Label lblMessage;
		private editorColumn[] m_editorColumnData;
		private System.Data.DataTable dTab = new DataTable();
		private int firstVisibleRow = -1;
		private int kount;						// temp for paint exception counting - for diagnosing purposes
		private CultureInfo m_culture = CultureInfo.CurrentCulture;
		private System.Windows.Forms.DataGridCell m_returnToCell = new DataGridCell(-1, -1);
		private bool m_return;
		#endregion
		#region Constructor, Dispose

		//***********************************************************************
		// constructor
		//***********************************************************************
		public Chart2dDataEditor()
		{
			// initialize the form

			InitializeComponent();
			
			// localize the form

			C1.Util.Localization.C1Localizer.LocalizeForm(this, components);

			// prevent handling row deletions, since the array update
			// is handled in parent dialog

			dTab.RowDeleted+=new DataRowChangeEventHandler(OnDataRowDeleted);
		}

		//***********************************************************************
		// clean up any resources being used
		//***********************************************************************
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		#region Designer generated code

		//***********************************************************************
		// initialization of controls in this form
		//***********************************************************************
		private void InitializeComponent()
		{
			this.dataGrid1 = new System.Windows.Forms.DataGrid();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.lblMessage = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid1
			// 
			this.dataGrid1.DataMember = "";
			this.dataGrid1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid1.Location = new System.Drawing.Point(0, 0);
			this.dataGrid1.Name = "dataGrid1";
			this.dataGrid1.Size = new System.Drawing.Size(352, 200);
			this.dataGrid1.TabIndex = 0;
			this.dataGrid1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGrid1_MouseDown);
			this.dataGrid1.CurrentCellChanged += new System.EventHandler(this.dataGrid1_CurrentCellChanged);
			this.dataGrid1.Paint += new System.Windows.Forms.PaintEventHandler(this.dataGrid1_Paint);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(184, 208);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(88, 24);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "&OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(288, 208);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(88, 24);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "&Cancel";
			// 
			// lblMessage
			// 
			this.lblMessage.ForeColor = System.Drawing.Color.Crimson;
			this.lblMessage.Location = new System.Drawing.Point(8, 208);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(176, 24);
			this.lblMessage.TabIndex = 3;
			// 
			// Chart2dDataEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(392, 237);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.dataGrid1);
			this.Name = "Chart2dDataEditor";
			this.Text = "Chart2dDataEditor";
			((System.ComponentModel.ISupportInitialize)(this.dataGrid1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#region Private implementation

		//***********************************************************************
		// setAnchors - clean up Designer created anchors which don't work well
		//***********************************************************************
		private void setAnchors()
		{
			dataGrid1.Location = Point.Empty;
			dataGrid1.Width = this.ClientSize.Width;
			dataGrid1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			lblMessage.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		}

		//***********************************************************************
		// prevent deleted rows from appearing in DataGrid
		//***********************************************************************
		private void OnDataRowDeleted(object sender, System.Data.DataRowChangeEventArgs e)
		{
			dTab.AcceptChanges();
		}

		//***********************************************************************
		// make sure anchors are fixed when form is loaded
		//***********************************************************************
		protected override void OnLoad(EventArgs e)
		{
			setAnchors();
			buildDataGridTable();
		}

		// ************************************************************>
		// m_editorColumnData - Value editorColumn[] sets array of editor columns
		// ************************************************************>
		public object editorColumnData
		{
			get
			{
				return (object)m_editorColumnData;
			}
			set
			{
				Type t = value.GetType();
				if (t.IsArray && t.GetElementType().Equals(typeof(editorColumn)))
				{
					m_editorColumnData = (editorColumn[])value;
				}
				else if (t.Equals(typeof(editorColumn)))
				{
					m_editorColumnData = new editorColumn[] { (editorColumn)value };
				}
				else
				{
					throw new Exception("editorColumnData setting invalid");
				}
			}
		}


		//***********************************************************************
		// makeRow - create a new row of data for this editor
		// arguments:	index - index of row to be made
		//***********************************************************************
		private object[] makeRow(int index)
		{
			int colCount = m_editorColumnData.Length;
			object[] rowArray = (object[])Array.CreateInstance(typeof(object), colCount);
			object rowValue = null;
			bool haveNonNullValue = false;
			for (int col = 0; col < colCount; col++)
			{
				editorColumn ec = m_editorColumnData[col];
				Array	theSourceArray = (Array)ec.DataArray;
				if (index >= theSourceArray.Length)
				{
					rowArray[col] = null;
				}
				else
				{
					haveNonNullValue = true;
					rowValue = theSourceArray.GetValue(index);
					if (rowValue != null)
					{
						if (ec.IsHole(rowValue))
						{
							rowValue = null;
						}
					}
					rowArray[col] = rowValue;
				}
			}
			if (haveNonNullValue)
			{
				return rowArray;
			}
			return null;
		}

		//***********************************************************************
		// buildDataGridTable - build the data table to which dataGrid1 is bound
		//***********************************************************************
		private void buildDataGridTable()
		{
			dataGrid1.AllowNavigation = false;
			dataGrid1.CaptionVisible = false;
			dTab.Columns.Clear();
			dTab.Clear();
			dataGrid1.TableStyles.Clear();

			firstVisibleRow = -1;			// indicates dataGrid1.FirstVisibleRow has not been set

			if (m_editorColumnData == null)
			{
				return;
			}

			int colCount = m_editorColumnData.Length;

			// create the DataGridTable

			DataGridTableStyle ts = new DataGridTableStyle();
			ts.AllowSorting = false;
			ts.RowHeaderWidth = 60;
			ts.RowHeadersVisible = true;

			// make the DataGrid table from the data set
			// by making columns

			int tableWidth = ts.RowHeaderWidth;

			for (int i = 0; i < colCount; i++)
			{
				editorColumn ec = m_editorColumnData[i];

				DataColumn dc = new DataColumn(ec.Title, ec.DataType);
				dTab.Columns.Add(dc);
				// make a corresponding grid Column

				DataGridTextBoxColumn tbc = new DataGridTextBoxColumn();
				tbc.HeaderText = dc.ColumnName;
				tbc.MappingName = dc.ColumnName;
				tbc.FormatInfo = m_culture;
				tbc.NullText = "(hole)";
				tbc.TextBox.Validating += new CancelEventHandler(OnTextboxValidate);
				if (dc.DataType.Equals(typeof(DateTime)))
				{
					tbc.Alignment = HorizontalAlignment.Left;
					tbc.Format = "G";		// the default, or "d" or "T" to toggle
					tbc.Width = 130;
				}
				else		// is numeric
				{
					tbc.Alignment = HorizontalAlignment.Left;
					tbc.Width = 60;
				}
				tableWidth += tbc.Width;
				ts.GridColumnStyles.Add(tbc);
			}


			// build each row of our Designer data table

			int row = 0;
			dTab.BeginLoadData();
			object[] rowArray = null;
			do
			{
				rowArray = makeRow(row);
				if (rowArray != null)
				{
					dTab.LoadDataRow(rowArray, false);
					row++;
				}
			}
			while (rowArray != null);
			dTab.AcceptChanges();
			dTab.EndLoadData();

			dTab.DefaultView.AllowNew = true;
			dTab.DefaultView.AllowDelete = true;

			dataGrid1.DataSource = dTab;
			dataGrid1.TableStyles.Add(ts);
			
			tableWidth += 4;
			if (tableWidth > this.ClientSize.Width)
			{
				this.Width = tableWidth + (this.Width - this.ClientSize.Width);
			}
		}

		//***********************************************************************
		// on Paint - display row numbers in the row headers
		//***********************************************************************
		private void dataGrid1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// x position for row number - in row header space

			int r = 20;
			int col = dataGrid1.FirstVisibleColumn;
			if (dataGrid1.TableStyles.Count >= 1 && col >= 0)
			{

				// adjust client area for displaying rectangles, so we don't draw outside the control

				Rectangle dataArea = dataGrid1.ClientRectangle;
				dataArea.Inflate(-2, -2);

				DataGridTableStyle ts = dataGrid1.TableStyles[0];
				SolidBrush brush = new SolidBrush(ts.HeaderForeColor);
				Font	headerFont = ts.HeaderFont;

				try 
				{
					if (firstVisibleRow < 0)
					{
						firstVisibleRow = dataGrid1.GetCellBounds(0, col).Top;
					}
					DataGrid.HitTestInfo	hti = dataGrid1.HitTest(r, firstVisibleRow);
					bool drawingRows = false;
					for (int row = hti.Row; row < dTab.Rows.Count; row++)
					{
						Rectangle rcCell = dataGrid1.GetCellBounds(row, col);
						if (dataArea.IntersectsWith(rcCell))
						{
							int y = rcCell.Y;
							hti = dataGrid1.HitTest(r, y);
							if (hti.Type == DataGrid.HitTestType.RowHeader)
							{
								drawingRows = true;
								e.Graphics.DrawString(row.ToString(), headerFont, brush, r, y + 2);
							}
							else if (drawingRows)
							{
								break;
							}
						}
					}
				} 
				catch
				{
					kount++;
				}
				finally
				{
					brush.Dispose();
				}
			}
		}

		//***********************************************************************
		// testConversion - utility for validating column text entries
		//***********************************************************************
		private bool testConversion(string text, Type t)
		{
			bool returnValue = true;
			try
			{
				IFormatProvider provider = m_culture;
				if (t.Equals(typeof(System.Single)))
				{
					Convert.ToSingle(text, provider);
				}
				else if (t.Equals(typeof(System.Double)))
				{
					Convert.ToDouble(text, provider);
				}
				else if (t.Equals(typeof(System.DateTime)))
				{
					Convert.ToDateTime(text, provider);
				}
				else if (t.Equals(typeof(System.Int32)))
				{
					Convert.ToInt32(text);
				}
				else if (t.Equals(typeof(System.Int64)))
				{
					Convert.ToInt64(text);
				}
				else if (t.Equals(typeof(System.Decimal)))
				{
					Convert.ToDecimal(text, provider);
				}
				else
				{
					returnValue = false;
				}
			}
			catch
			{
				returnValue = false;
			}
			return returnValue;
		}

		//***********************************************************************
		// On TextboxValidate - make sure number text entries are valid
		//***********************************************************************
		private void OnTextboxValidate(object sender, System.ComponentModel.CancelEventArgs e)
		{
			TextBox tb = (TextBox)sender;
			string s = tb.Text.Trim();
	
			// is the text blank?  If so, set to "(hole)

			if (s == "")
			{
				tb.Text = "(hole)";
			}
			else if (s != "(hole)")
			{
				// test conversion of text

				if (!testConversion(tb.Text, dTab.Columns[dataGrid1.CurrentCell.ColumnNumber].DataType))
				{
					// conversion is bad, so return to this cell

					m_returnToCell = dataGrid1.CurrentCell;
					m_return = true;
					lblMessage.Text = C1Localizer.GetString("Invalid input for cell.  Original data restored.");
					lblMessage.Visible = true;
					return;
				}
			}
			if(m_return)
			{
				m_return = false;
			}
			else
			{
				lblMessage.Visible = false;
			}
		}

	#endregion



		//***********************************************************************
		// On current cell changed - used only to return to invalid conversions
		//***********************************************************************
		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			if (m_return)
			{
				dataGrid1.CurrentCell = m_returnToCell;
			}
		}



		//***********************************************************************
		// On OK button - copy changes to calling editor data
		//***********************************************************************
		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// update editor columns

			editorColumn[] theEditorColumns = m_editorColumnData;
			int colCount = theEditorColumns.Length;
			int rowCount = dTab.Rows.Count;


			for (int col = 0; col < colCount; col++)
			{
				Array destinationArray = Array.CreateInstance(theEditorColumns[col].DataType, rowCount);
				for (int row = 0; row < rowCount; row++)
				{
					object sourceValue = dTab.Rows[row].ItemArray[col];
					if(sourceValue == null || sourceValue is DBNull)
					{
						sourceValue = theEditorColumns[col].Convert(theEditorColumns[col].Hole, theEditorColumns[col].DataType);
					}
					destinationArray.SetValue(sourceValue, row);
				}
				theEditorColumns[col].DataArray = (Array)destinationArray;
			}

			// done with data now close

			Close();
		}


		//***********************************************************************
		// date format toggle in DataGrid
		//***********************************************************************
		private void dataGrid1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button.Equals(MouseButtons.Left) && e.Clicks == 2)
			{
				// only respond to double-clicks for now

				DataGrid.HitTestInfo	hti = dataGrid1.HitTest(e.X, e.Y);
				if (hti.Type.Equals(DataGrid.HitTestType.ColumnHeader))
				{
					int columnIndex = hti.Column;
					DataColumn dc = dTab.Columns[columnIndex];

					// toggle date columns

					if (dc.DataType.Equals(typeof(DateTime)))
					{
						DataGridTextBoxColumn tbc = (DataGridTextBoxColumn)dataGrid1.TableStyles[0].GridColumnStyles[columnIndex];
						string s = tbc.Format;
						switch (s)
						{
							case "G":
								tbc.Format = "d";
								break;
							case "d":
								tbc.Format = "T";
								break;
							default:
								tbc.Format = "G";
								break;
						}
					}
				}
			}
		}
	}
}
