/*
 * Shows the update engine's log in a tree grid and keeps it current while updates run. On load,
 * UpdateGrid adds one top-level row per log item, then the form subscribes to the updater's
 * per-item callback and state change, and it unsubscribes on closing. Both handlers re-enter on
 * the UI thread through Invoke before touching the grid. UpdateRow renders each row from its
 * item's Result and adds child rows for updated files or a failure message. Column layout
 * round-trips through ResolutionParams as a string from the grid manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml.Serialization;
using C1.Win.C1FlexGrid;
using LorvoVik.Options;
using LorvoVik.Properties;
using LorvoVik.UpdateEngine;

namespace LorvoVik
{
	public class UpdateLogDialog : BaseForm
	{
		private FlexGridManager _gm;
		private IContainer components;
		private C1FlexGrid fgLog;
		private Button btnStop;
		private Button btnClose;

		public UpdateLogDialog()
		{
			InitializeComponent();

			Dictionary<string, Image> images = new Dictionary<string, Image>();
			images.Add("Success", Utils.Success);
			images.Add("Failed", Utils.Failed);			
			images.Add("Aborted", Utils.Aborted);
			images.Add("Up to date", Utils.Success);	
			images.Add("Not found", Utils.Failed);	

			// Keys must match the status texts UpdateRow writes into column 4, so each status gets
			// an icon; "Processing" has no entry and shows none.
			fgLog.Cols[4].ImageMap = images;

			_gm = new FlexGridManager(fgLog);
			// One entry per grid column 0–4; LoadFormResolutionParams replaces these defaults when
			// saved settings parse.
			_gm.Cols = new FlexGridManager.ColInfo[]
				{
					new FlexGridManager.ColInfo(0.1, 80),
					new FlexGridManager.ColInfo(0.3, 0),
					new FlexGridManager.ColInfo(0.175, 150),
					new FlexGridManager.ColInfo(0.175, 150),
					new FlexGridManager.ColInfo(0.25, 300)
				};
		}

		public static void DoViewLog()
		{
			using (UpdateLogDialog dlg = new UpdateLogDialog())
				dlg.ShowDialog();
		}

		private void DeleteChildRows(Row r)
		{
			// Removes the rows after r until it meets a row at r's own level or the end of the
			// grid. i is never advanced because each Remove shifts the next row into index i.
			for (int i = r.Index + 1; i < r.Grid.Rows.Count && r.Grid.Rows[i].Node.Level != r.Node.Level; )
				r.Grid.Rows.Remove(i);
		}

		/// <summary>
		/// Expects r.UserData to hold a ProductUpdateLogItem; makes r a level-0 node whose status
		/// text, style and child rows depend on Result, with null meaning the item is still
		/// running.
		/// </summary>
		private void UpdateRow(Row r)
		{
			ProductUpdateLogItem li = r.UserData as ProductUpdateLogItem;

			r.IsNode = true;
			r.Node.Level = 0;
			r[0] = li.StartTime.ToLongTimeString();
			r[1] = li.Product.Name;
			r[2] = li.OldBuild == null ? string.Empty : li.OldBuild.ToString();
			r[3] = li.NewBuild == null ? string.Empty : li.NewBuild.ToString();

			CellRange crStatus = r.Grid.GetCellRange(r.Index, 4);

			if (li.Result == null)
			{
				r[4] = "Processing";
				crStatus.Style = r.Grid.Styles["Normal"];

				DeleteChildRows(r);
			}
			else
			switch (li.Result.Code)
			{
				case ResultCodeEnum.BuildNotAvailable:
					r[4] = "Not found";
					crStatus.Style = r.Grid.Styles["csBuildNotAvailable"];

					DeleteChildRows(r);
					break;

				case ResultCodeEnum.NewBuildNotAvailable:
					r[4] = "Up to date";
					crStatus.Style = r.Grid.Styles["csSuccess"];

					DeleteChildRows(r);
					break;

				case ResultCodeEnum.Success:
					r[4] = "Success";
					crStatus.Style = r.Grid.Styles["csSuccess"];

					// n offsets each insert so files keep their list order under r: the first goes
					// to r.Index+1, the second to r.Index+2.
					int n = 0;
					foreach (ProductItemInfo pi in li.UpdatedFiles)
					{
						Node node = r.Grid.Rows.InsertNode(r.Index + 1 + n, 1);
						node.Row.AllowMerging = true;
						// The same text goes in all five cells so that, with the grid's free
						// merging, they join into one wide cell.
						node.Row[0] =
						node.Row[1] =
						node.Row[2] =
						node.Row[3] =
						node.Row[4] = pi.DstFile;

						CellRange crStatus1 = r.Grid.GetCellRange(node.Row.Index, 0);
						crStatus1.Style = r.Grid.Styles["csFile"];

						r.Grid.AutoSizeRow(node.Row.Index); 
						n++;
					}
					break;

				case ResultCodeEnum.Failed:
					r[4] = "Failed";
					crStatus.Style = r.Grid.Styles["csFailed"];

					Node node1 = r.Grid.Rows.InsertNode(r.Index + 1, 1);
					node1.Row.AllowMerging = true;
					node1.Row[0] =
					node1.Row[1] =
					node1.Row[2] =
					node1.Row[3] =
					node1.Row[4] = li.Result.Message;

					CellRange crStatus2 = r.Grid.GetCellRange(node1.Row.Index, 0);
					crStatus2.Style = r.Grid.Styles["csError"];

					r.Grid.AutoSizeRow(node1.Row.Index);
					break;

				case ResultCodeEnum.Aborted:
					r[4] = "Aborted";
					crStatus.Style = r.Grid.Styles["Normal"];

					DeleteChildRows(r);
					break;
			}

			// Collapsed, so file or error rows stay hidden until the user expands the node.
			r.Node.Expanded = false;
			r.Grid.AutoSizeRow(r.Index);
		}

		private void UpdateRow(ProductUpdateLogItem li)
		{
			Row r = Utils.FindGridRow(fgLog, li);
			if (r != null)
				UpdateRow(r);
		}

		private void UpdateGrid()
		{
			// Drops every row after the first before the log is rebuilt.
			fgLog.Rows.Count = 1;

			foreach (ProductUpdateLogItem li in UpdateEngine.Log)
			{
				Row r = fgLog.Rows.Add();
				r.UserData = li;
				UpdateRow(r);
			}
		}

		private void UpdateButtons()
		{
			btnStop.Enabled = UpdateEngine.Updater.State == ProductProcesser.StateEnum.Working;
		}

		private void UpdateEngine_UpdaterCallback(ProductUpdateLogItem li)
		{
			// The updater may call from another thread; Invoke re-runs this handler on the UI
			// thread and waits for it.
			if (InvokeRequired)
			{
				Invoke(new ProductUpdateCallbackDelegate(UpdateEngine_UpdaterCallback), new object[] { li });
				return;
			}

			// Items logged after the grid was filled have no row yet and are appended; ShowCell
			// then scrolls to the row.
			Row r = Utils.FindGridRow(fgLog, li);
			if (r == null)
			{
				r = fgLog.Rows.Add();
				r.UserData = li;
			}
			UpdateRow(r);
			fgLog.ShowCell(r.Index,0);
		}

		private void Updater_StateChanged(object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				Invoke(new EventHandler(Updater_StateChanged), new object[] { sender, e });
				return;
			}

			UpdateButtons();
		}

		#region FormResolutionParams

		/// <summary>
		/// Gives this nested type its own XML type name for serialization.
		/// </summary>
		[Serializable]
		[XmlType("UpdateLogDialog_ResolutionParams")]
		public class ResolutionParams : FormResolutionParams
		{
			private string _colInfo;
			
			[XmlAttribute]
			public string ColInfo
			{
				get { return _colInfo; }
				set { _colInfo = value; }
			}
		}

		protected override FormResolutionParams CreateFormResolutionParams()
		{
			return new ResolutionParams();
		}

		protected override void LoadFormResolutionParams(FormResolutionParams frp)
		{
			base.LoadFormResolutionParams(frp);

			ResolutionParams _frp = frp as ResolutionParams;
			if (_frp != null)
			{
				FlexGridManager.ColInfo[] ci;
				// On a parse failure the constructor's defaults stay in place.
				if (FlexGridManager.TryParse(_frp.ColInfo, out ci))
					_gm.Cols = ci;
			}
		}

		protected override void SaveFormResolutionParams(FormResolutionParams frp)
		{
			base.SaveFormResolutionParams(frp);

			ResolutionParams _frp = frp as ResolutionParams;
			if (_frp != null)
				_frp.ColInfo = _gm.ToString();
		}

		#endregion

		private void UpdateLogDialog_Load(object sender, EventArgs e)
		{
			UpdateGrid();
			// Subscribing after UpdateGrid means later items arrive through the callback, which
			// finds or appends their rows.
			UpdateEngine.Updater.UpdateCallback += UpdateEngine_UpdaterCallback;
			UpdateEngine.Updater.StateChanged += Updater_StateChanged;
		}

		private void UpdateLogDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Detaches from the updater so it stops calling into this form once it closes.
			UpdateEngine.Updater.UpdateCallback -= UpdateEngine_UpdaterCallback;
			UpdateEngine.Updater.StateChanged -= Updater_StateChanged;
		}

		private void btnStop_Click(object sender, EventArgs e)
		{
			// The Stop button's enabled state is refreshed by Updater_StateChanged, not here.
			UpdateEngine.Updater.Stop();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(UpdateLogDialog));
			fgLog = new C1FlexGrid();
			btnStop = new Button();
			btnClose = new Button();
			((ISupportInitialize)fgLog).BeginInit();
			SuspendLayout();
			// 
			// fgLog
			// 
			fgLog.AllowDragging = AllowDraggingEnum.None;
			fgLog.AllowEditing = false;
			fgLog.AllowMerging = AllowMergingEnum.Free;
			fgLog.AllowSorting = AllowSortingEnum.None;
			fgLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			fgLog.ColumnInfo = resources.GetString("fgLog.ColumnInfo");
			fgLog.Location = new Point(12, 12);
			fgLog.Name = "fgLog";
			fgLog.Rows.Count = 2;
			fgLog.Rows.DefaultSize = 17;
			fgLog.ScrollBars = ScrollBars.Vertical;
			fgLog.SelectionMode = SelectionModeEnum.Row;
			fgLog.ShowCellLabels = true;
			fgLog.Size = new Size(688, 235);
			fgLog.StyleInfo = resources.GetString("fgLog.StyleInfo");
			fgLog.TabIndex = 0;
			fgLog.Tree.Column = 0;
			fgLog.VisualStyle = VisualStyle.System;
			// 
			// btnStop
			// 
			btnStop.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnStop.Image = Resources.Stop;
			btnStop.Location = new Point(544, 253);
			btnStop.Name = "btnStop";
			btnStop.Size = new Size(75, 23);
			btnStop.TabIndex = 1;
			btnStop.Text = "Stop";
			btnStop.TextImageRelation = TextImageRelation.ImageBeforeText;
			btnStop.UseVisualStyleBackColor = true;
			btnStop.Click += new EventHandler(btnStop_Click);
			// 
			// btnClose
			// 
			btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btnClose.DialogResult = DialogResult.Cancel;
			btnClose.Location = new Point(625, 253);
			btnClose.Name = "btnClose";
			btnClose.Size = new Size(75, 23);
			btnClose.TabIndex = 2;
			btnClose.Text = "Close";
			btnClose.UseVisualStyleBackColor = true;
			// 
			// UpdateLogDialog
			// 
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(712, 288);
			Controls.Add(btnClose);
			Controls.Add(btnStop);
			Controls.Add(fgLog);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "UpdateLogDialog";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			Text = "Log";
			Load += new EventHandler(UpdateLogDialog_Load);
			FormClosing += new FormClosingEventHandler(UpdateLogDialog_FormClosing);
			((ISupportInitialize)fgLog).EndInit();
			ResumeLayout(false);
		}

		#endregion
	}
}
