using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using C1.Win.C1FlexGrid.Util;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Reads and writes grid contents as separated text, one grid row per line, with double quotes
	/// around fields that hold quotes or separators.
	/// </summary>
	internal class GridSaveLoad
	{
		internal static void LoadGrid(C1FlexGridBase flex, string fname, FileFormatEnum ffmt, bool fixedCells, Encoding encoding)
		{
			// remember redraw mode
			bool r = flex.Redraw;

			// save/load fields
			char sep = ',';
			// Only the first character of ClipSeparators is used as the column separator for
			// custom files.
			switch (ffmt)
			{
				case FileFormatEnum.TextComma:
					sep = ',';
					break;
				case FileFormatEnum.TextTab:
					sep = '\t';
					break;
				case FileFormatEnum.TextCustom:
					sep = flex.ClipSeparators[0];
					break;
				default:
					throw new ArgumentException(string.Format("Invalid file format: {0}.", ffmt));
			}

			// load using StreamReader
			StreamReader sr = null;
			try
			{
				// open file
				sr = new StreamReader(fname, encoding, true);

				// remove data source
				if (flex.DataSource != null)
				{
					// Clearing the data source before shrinking to the fixed area makes the file
					// contents replace bound data rather than mix with it.
					flex.DataSource = null;
					flex.Cols.Count = flex.Cols.Fixed;
					flex.Rows.Count = flex.Rows.Fixed;
				}	

				// suspend redraw for better performance
				flex.Redraw = false;

				// read lines until EOF
				int row = (fixedCells) ? 0 : flex.Rows.Fixed;
				// Each physical line becomes one grid row, so a quoted field cannot span lines;
				// embedded line breaks only survive as the literal escape written by SaveGrid.
				string line = sr.ReadLine();
				while (line != null)
				{
					// parse line and set values
					int col = (fixedCells) ? 0 : flex.Cols.Fixed;
                    // support for escaped \r\n sequence found within CSV files
                    line = line.Replace(@"\r\n", "\r\n");
					string cell = string.Empty;
					int startcell = 0;
					// True while inside a quoted field, so separators there are kept as text.
					bool isQaled = false;
					for (int i = 0; i < line.Length; i++)
					{
						if (line[i] == '"')
						{
							// A quote only opens a field when it is the field's first character; a
							// quote in mid-field is taken as text.
							if (i == startcell)
							{
								isQaled = true;
								continue;
							}
							else if (i < line.Length - 1 && line[i + 1] == '"')
							{
								i++;
								continue;
							}
							else if (isQaled)
							{
								isQaled = false;
								continue;
							}
						}

						// The quotes stay in the substring; LoadCellText strips the outer pair and
						// undoes the doubling.
						if (!isQaled && line[i] == sep)
						{
							//save cell
							cell = line.Substring(startcell, i - startcell);
							LoadCellText(flex, row, col, cell);
							startcell = i + 1;

							//next cell
							col++;
						}
					}

					// save last cell
					cell = line.Substring(startcell, line.Length - startcell);
					LoadCellText(flex, row, col, cell);

					//next row
					line = sr.ReadLine();
					row++;
				}
			}
			finally
			{
				// restore redraw with original value
				flex.Redraw = r;

				// close file even if exception occurred
				if (sr != null)
					sr.Close();
			}
		}

		internal static void LoadCellText(C1FlexGridBase flex, int row, int col, string cell)
		{
			//decode the cell
			if (cell != null)
			{
				// Strips one pair of enclosing quotes, e.g. "a""b" becomes a""b, then a"b below.
				if (cell.Length > 1 && cell[0] == '"' && cell[cell.Length - 1] == '"')
					cell = cell.Substring(1, cell.Length - 2);
				if (cell.IndexOf('"') > -1)
					cell = cell.Replace("\"\"", "\"");
			}

			//create col/row if need to 
			if (col >= flex.Cols.Count)
				flex.Cols.Count = col + 1;
			if (row >= flex.Rows.Count)
				flex.Rows.Count = row + 1;

			// save the text
			flex[row, col] = cell;
		}


		/// <summary>
		/// Writes rows separated by CRLF, with no trailing row separator after the last row.
		/// </summary>
		internal static void SaveGrid(C1FlexGridBase flex, string fname, FileFormatEnum ffmt, bool fixedCells, Encoding encoding)
		{
			// save/load separators
			string colSep, rowSep;
			switch (ffmt)
			{
				case FileFormatEnum.TextComma:
					colSep = ",";
					rowSep = "\r\n";
					break;
				case FileFormatEnum.TextTab:
					colSep = "\t";
					rowSep = "\r\n";
					break;
				case FileFormatEnum.TextCustom:
					colSep = flex.ClipSeparators[0].ToString();
					rowSep = "\r\n";
					break;
				default:
					throw new ArgumentException(string.Format("Invalid file format: {0}.", ffmt));
			}

			StreamWriter sw = null;
			try
			{
				// create file
				sw = new StreamWriter(fname, false, encoding);

				// write lines
				for (int r = (fixedCells) ? 0 : flex.Rows.Fixed; r < flex.Rows.Count; r++)
				{
					for (int c = (fixedCells) ? 0 : flex.Cols.Fixed; c < flex.Cols.Count; c++)
					{
						// get cell text
						string cell = flex.GetDataDisplay(r, c);
						if (cell == null)
							cell = string.Empty;

                        // support for escaped \r\n sequence found within CSV files
                        cell = cell.Replace("\r\n", @"\r\n");
                        
						bool hasquotes = cell.IndexOf("\"") > -1;
						if (hasquotes)
							cell = cell.Replace("\"", "\"\"");
						// Quotes are doubled first so the enclosing quotes added next stay
						// unambiguous.
						if (hasquotes || cell.IndexOf(colSep) > -1 || cell.IndexOf(rowSep) > -1)
							cell = "\"" + cell + "\"";

						// write cell text
						sw.Write(cell);
						if (c < flex.Cols.Count - 1)
							sw.Write(colSep);
					}
					if (r < flex.Rows.Count - 1)
						sw.Write(rowSep);
				}
			}
			finally
			{
				// flush file
				if (sw != null)
				{
					// Runs in finally so partial output is written and the file released even if
					// reading a cell throws.
					sw.Flush();
					sw.Close();
				}
			}
		}
	}
}
