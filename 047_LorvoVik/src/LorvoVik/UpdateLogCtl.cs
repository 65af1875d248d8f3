/*
 * Keeps a grid in step with UpdateEngine's update log. When the handle is created it subscribes to
 * the updater's callback and replays the existing log items. Each callback is marshalled to the UI
 * thread, finds or adds the item's node row, and rewrites it. The plain detail rows under a node
 * are removed and rebuilt on every call, so repeated callbacks for one item never pile up lines.
 * The subscription is dropped when the handle is destroyed.
 */
using System;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace LorvoVik
{
	/// <summary>
	/// The update log under the product list: a row per product update (time, product, old and
	/// new version, status) with the replaced files, the backups and any error below it.
	/// </summary>
	public class UpdateLogCtl : UserControl
	{
		/// <summary>
		/// Column indexes into fgLog; the captions and widths arrays in the constructor follow this
		/// order.
		/// </summary>
		private static class LogCols
		{
			public const int Time = 0;
			public const int Product = 1;
			public const int OldVersion = 2;
			public const int NewVersion = 3;
			public const int Status = 4;
		}

		private C1FlexGrid fgLog;

		public UpdateLogCtl()
		{
			fgLog = new C1FlexGrid();
			fgLog.Dock = DockStyle.Fill;
			fgLog.AllowEditing = false;
			fgLog.AllowSorting = AllowSortingEnum.None;
			// Free merging lets a detail line, which holds the same text in every column, show as
			// one wide cell.
			fgLog.AllowMerging = AllowMergingEnum.Free;
			fgLog.SelectionMode = SelectionModeEnum.ListBox;
			fgLog.ExtendLastCol = true;
			fgLog.Rows.Count = 1;
			fgLog.Cols.Count = 5;
			fgLog.Cols.Fixed = 0;
			fgLog.Tree.Column = LogCols.Time;
			string[] captions = { Strings.UpdateLog.Col1, Strings.UpdateLog.Col2, Strings.UpdateLog.Col3, Strings.UpdateLog.Col4, Strings.UpdateLog.Col5 };
			int[] widths = { 110, 260, 140, 140, 160 };
			for (int c = 0; c < captions.Length; c++)
			{
				fgLog.Cols[c].Caption = captions[c];
				fgLog.Cols[c].Width = widths[c];
			}
			Controls.Add(fgLog);
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (!DesignMode)
			{
				// Replaying the existing log through the same handler shows updates that began
				// before this control existed.
				UpdateEngine.Updater.UpdateCallback += Updater_UpdateCallback;
				foreach (UpdateEngine.ProductUpdateLogItem li in UpdateEngine.Log)
					Updater_UpdateCallback(li);
			}
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			// Removing the handler with the handle stops the updater from calling into a control
			// that has no window left to Invoke on.
			UpdateEngine.Updater.UpdateCallback -= Updater_UpdateCallback;
			base.OnHandleDestroyed(e);
		}

		public bool CanSelectAll { get { return GridHelper.CanSelectAll(fgLog); } }
		public bool CanCopy { get { return GridHelper.CanCopy(fgLog); } }

		public void UpdateFont()
		{
			GridHelper.UpdateGridFont(fgLog);
		}

		public void DoSelectAll()
		{
			GridHelper.SelectAll(fgLog);
		}

		public void DoCopy()
		{
			Clipboard.SetDataObject(fgLog.Clip + "\r\n");
		}

		private void Updater_UpdateCallback(UpdateEngine.ProductUpdateLogItem li)
		{
			// Callbacks can arrive on another thread. Invoke reruns this method on the UI thread
			// and blocks the caller until it finishes.
			if (InvokeRequired)
			{
				Invoke(new UpdateEngine.ProductUpdateCallbackDelegate(Updater_UpdateCallback), li);
				return;
			}
			// An item already in the grid gets its row rewritten. Otherwise a new top-level node
			// row is appended and tagged with the item.
			Row row = Utils.FindGridRow(fgLog, li);
			if (row == null)
			{
				row = fgLog.Rows.Add();
				row.UserData = li;
				row.IsNode = true;
				row.Node.Level = 0;
			}
			UpdateRow(row, li);
			fgLog.ShowCell(row.Index, LogCols.Time);
		}

		private void UpdateRow(Row row, UpdateEngine.ProductUpdateLogItem li)
		{
			row[LogCols.Time] = li.StartTime.ToLongTimeString();
			row[LogCols.Product] = li.Product.Name;
			row[LogCols.OldVersion] = li.OldBuild == null ? string.Empty : li.OldBuild.ToString();
			row[LogCols.NewVersion] = li.NewBuild == null ? string.Empty : li.NewBuild.ToString();
			// No result yet shows as processing. Failed and Aborted get their own text and icon,
			// and any other code shows the result's message with the success icon.
			row[LogCols.Status] = li.Result == null ? Strings.Processing :
				li.Result.Code == UpdateEngine.ResultCodeEnum.Failed ? Strings.Failed :
				li.Result.Code == UpdateEngine.ResultCodeEnum.Aborted ? Strings.Aborted : li.Result.Message;
			fgLog.SetCellImage(row.Index, LogCols.Status, li.Result == null ? null :
				li.Result.Code == UpdateEngine.ResultCodeEnum.Failed ? Utils.Failed :
				li.Result.Code == UpdateEngine.ResultCodeEnum.Aborted ? Utils.Aborted : Utils.Success);

			// the lines below the row: replaced files and their backups, or the error
			while (row.Index + 1 < fgLog.Rows.Count && !fgLog.Rows[row.Index + 1].IsNode)
				fgLog.Rows.Remove(row.Index + 1);
			// Detail lines go right after the node row in this order: the error for a failure,
			// then the updated destination files, then a backups heading with each backup. For
			// example, a finished update that wrote two files and kept one backup gets four lines:
			// two paths, the heading, the backup path.
			int n = row.Index + 1;
			if (li.Result != null && li.Result.Code == UpdateEngine.ResultCodeEnum.Failed)
				AddLine(n++, li.Result.Message);
			if (li.Result != null && li.UpdatedFiles != null)
				foreach (UpdateEngine.ProductItemInfo pii in li.UpdatedFiles)
					AddLine(n++, pii.DstFile);
			if (li.Result != null && li.BackupFiles != null && li.BackupFiles.Count > 0)
			{
				AddLine(n++, Strings.UpdateLog.BackupFiles + ":");
				foreach (string backup in li.BackupFiles)
					AddLine(n++, backup);
			}
		}

		/// <summary>
		/// Writing the text into every column, with merging allowed on the row, makes the equal
		/// cells join across the grid.
		/// </summary>
		private void AddLine(int index, string text)
		{
			Row line = fgLog.Rows.Insert(index);
			line.AllowMerging = true;
			for (int c = 0; c < fgLog.Cols.Count; c++)
				line[c] = text;
		}
	}
}
