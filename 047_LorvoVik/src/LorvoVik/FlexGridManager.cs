using System;
using System.Globalization;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using System.Text;

namespace LorvoVik {
	public class FlexGridManager {
		public FlexGridManager(C1FlexGrid grid) {
			_grid = grid;
			// Filling mode is on by default, so only a vertical scrollbar is needed to begin with.
			_grid.ScrollBars = ScrollBars.Vertical;
			_cols = new ColInfo[grid.Cols.Count];			
			for (int i = 0; i < _cols.Length; i++) {
				_cols[i] = new ColInfo(0f, 0);
			}
			// Sizes the columns once for the starting client size before handlers are attached.
			OnGridResize(_grid, EventArgs.Empty);

			// attach the event handler last. otherwise, it will get called during the above loop
			grid.Resize += new EventHandler(OnGridResize);
			grid.ClientSizeChanged += new EventHandler(OnGridResize);
			grid.AfterResizeColumn += new RowColEventHandler(OnGridAfterResizeColumn);
		}


		///<summary>
		///The width of the client area of the grid, minus the width of any fixed columns.
		///</summary>
		private int GridClientVarWidth {
			get {
				int width = _grid.ClientSize.Width;
				for (int i = 0; i < _grid.Cols.Fixed; i++) {
					width -= this._grid.Cols[i].WidthDisplay;
				}
				return width;
			}
		}

		/// <summary>
		/// Store each column's current width both in as a percentage and an absolute value.
		/// </summary>
		private void UpdateColInfos() {
			int width = GridClientVarWidth;
			for (int j = 0; j < _grid.Cols.Count; j++) {
				// Fixed columns are included and divided by the width without them, so their
				// ratios are not parts of one whole.
				this._cols[j].RelativeWidth = (double)_grid.Cols[j].WidthDisplay / (double)width;
				this._cols[j].AbsoluteWidth = _grid.Cols[j].WidthDisplay;
			}
		}

		private void SetColumnWidths() {
			if (this.FillWidth) {
				// size the columns to fill the entire width of the grid.
				int totalFixedWidth = GridClientVarWidth;
				
				// find the total of all the columns' absolute width
				int oldRealTotal = 0;
				for (int i = _grid.Cols.Fixed; i < _cols.Length; i++) {
					oldRealTotal += _cols[i].AbsoluteWidth;
				}

				// figure out what the width should be for all the columns, 
				// based on new grid size
				double factor = (double)totalFixedWidth / (double)oldRealTotal;

				// set the column widths of each column to that new width
				for (int i = _grid.Cols.Fixed; i < _grid.Cols.Count; i++) {
					// Scales from the current displayed width, not the stored AbsoluteWidth.
					// Example: 400 px spread over columns summing 500 gives factor 0.8, so a 100
					// px column becomes 80. A zero total gives an infinite or NaN factor.
					_grid.Cols[i].Width = (int)Math.Round(_grid.Cols[i].WidthDisplay * factor);
				}
			} else {
				// don't stretch to fill the entire width of the grid.
				for (int i = _grid.Cols.Fixed; i < _grid.Cols.Count; i++) {
					// Without filling, each column keeps its stored width but never drops below 32
					// px, and the horizontal scrollbar set by FillWidth takes the overflow.
					_grid.Cols[i].Width = Math.Max(32, _cols[i].AbsoluteWidth);
				}
			}
		}

		private void OnGridResize(object sender, EventArgs e) {
			UpdateColInfos();
			SetColumnWidths();
			this._grid.AutoSizeRows();
		}

		private void OnGridAfterResizeColumn(object sender, RowColEventArgs e) {
			UpdateColInfos();
			SetColumnWidths();
			this._grid.AutoSizeRows();
		}

		private C1FlexGrid _grid;

		private bool _fillWidth = true;
		public bool FillWidth {
			get { return this._fillWidth; }
			set {
				if (this._fillWidth != value) {
					this._fillWidth = value;
					_grid.ScrollBars = this._fillWidth ? ScrollBars.Vertical : ScrollBars.Both;
				}
			}
		}

		/// <summary>
		/// Store a column's width both in as a percentage and an absolute value.
		/// Can convert to String & back, so it can be persisted. 
		/// </summary>
		private class ColInfo {
			public ColInfo(double relativeWidth, int absoluteWidth) {
				this.RelativeWidth = relativeWidth;
				this.AbsoluteWidth = absoluteWidth;
			}

			public double RelativeWidth { get; set; }
			public int AbsoluteWidth { get; set; }

			public override string ToString() {
				return string.Format(System.Globalization.CultureInfo.InvariantCulture,
					"{0}:{1}", this.RelativeWidth, this.AbsoluteWidth);
			}

			public static bool TryParse(string s, out ColInfo ci) {
				if (string.IsNullOrEmpty(s)) {
					ci = null;
					return false;
				}
				// Extra ':' parts beyond the first two are ignored.
				var sa = s.Split(':');
				if (sa.Length < 2) {
					ci = null;
					return false;
				}
				double relativeWidth;
				int absoluteWidth;
				if (double.TryParse(sa[0], System.Globalization.NumberStyles.Any,
					System.Globalization.CultureInfo.InvariantCulture,
					out relativeWidth) &&
					int.TryParse(sa[1], System.Globalization.NumberStyles.Any,
					System.Globalization.CultureInfo.InvariantCulture,
					out absoluteWidth)) {
					ci = new ColInfo(relativeWidth, absoluteWidth);
					return true;
				} else {
					ci = null;
					return false;
				}
			}
		}
		private ColInfo[] _cols;

		public string SaveColInfo() {
			// Refreshes the stored widths first so the saved text matches what is on screen.
			this.UpdateColInfos();
			return this.ToString();
		}

		public bool TryLoadColInfo(string str) {
			ColInfo[] ci;
			// A saved layout applies only when its column count equals the grid's; otherwise the
			// current widths stay untouched and false is returned.
			if (TryParse(str, out ci) && ci.Length == this._cols.Length) {
				this._cols = ci;

				// Applies saved absolute widths first so SetColumnWidths, when filling, scales
				// from them rather than from the old widths.
				for (int i = this._grid.Cols.Fixed; i < this._grid.Cols.Count; i++) {
					this._grid.Cols[i].Width = this._cols[i].AbsoluteWidth;
				}

				SetColumnWidths();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Serialized form is comma-separated "relative:absolute" pairs in invariant culture, for
		/// example "0.25:100,0.75:300". Needs at least one column.
		/// </summary>
		public override string ToString() {
			var sb = new StringBuilder(string.Format(
				System.Globalization.CultureInfo.InvariantCulture, "{0}", this._cols[0].ToString()));

			for (int i = 1; i < this._cols.Length; i++) {
				sb.Append(',');
				sb.Append(string.Format(
					System.Globalization.CultureInfo.InvariantCulture, "{0}", this._cols[i].ToString()));
			}
			return sb.ToString();
		}

		private static bool TryParse(string s, out ColInfo[] ci) {
			if (string.IsNullOrEmpty(s)) {
				ci = null;
				return false;
			}

			// One bad entry rejects the whole string, so a partly valid layout is never loaded.
			var sa = s.Split(',');
			ci = new ColInfo[sa.Length];
			for (int i = 0; i < sa.Length; i++) {
				ColInfo ico;
				if (ColInfo.TryParse(sa[i], out ico)) {
					ci[i] = ico;
				} else {
					ci = null;
					return false;
				}
			}
			return true;
		}
	}
}
