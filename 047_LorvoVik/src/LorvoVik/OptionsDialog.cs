/*
 * Builds a four-tab options dialog in code over a ProgramOptions object. The constructor fills
 * every tab through Reset from the given options; the Reset link refills only the current tab from
 * a new ProgramOptions. Nothing is written back until OK: DoEditOptions then calls Apply, which
 * copies each tab into the same options object, including the folder list, the ticked warnings as
 * suppressed message keys and the ticked platforms. Rows in the warnings and platforms grids carry
 * their key or filter in UserData, so Apply can map a ticked row back to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using LorvoVik.Options;
using LorvoVik.Properties;

namespace LorvoVik
{
	/// <summary>
	/// Edits the program options: what the product list shows, the folders searched for installed
	/// products, the suppressed warnings and the platforms whose products are loaded.
	/// </summary>
	public class OptionsDialog : BaseForm
	{
		private TabControl tcOptions;
		private CheckBox cbViewInstalledProductsOnly;
		private CheckBox cbShowLegacyProducts;
		private CheckBox cbAutomaticallyCheckAvailableVersionsOnStartup;
		private CheckBox cbShowUpdateLogWindowWhenUpdatingStarts;
		private NumericUpDown nudWebAccessTimeout;
		private ComboBox cbFontNames;
		private NumericUpDown nudFontSize;
		private C1FlexGrid fgDirectories;
		private Button btnAddDir;
		private Button btnDelDir;
		private C1FlexGrid fgWarnings;
		private C1FlexGrid fgPlatformFilters;
		private LinkLabel lnkReset;
		private ToolTip ttOptions;

		private OptionsDialog(ProgramOptions options)
		{
			Text = "Options";
			ShowInTaskbar = false;
			MinimizeBox = MaximizeBox = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(520, 380);
			ttOptions = new ToolTip();
			tcOptions = new TabControl { Location = new Point(8, 8), Size = new Size(504, 324) };

			TabPage general = new TabPage("General");
			cbViewInstalledProductsOnly = AddCheck(general, "List installed products only", 12);
			cbShowLegacyProducts = AddCheck(general, "Show legacy products", 40);
			cbAutomaticallyCheckAvailableVersionsOnStartup = AddCheck(general, "Check for updates on start-up", 68);
			cbShowUpdateLogWindowWhenUpdatingStarts = AddCheck(general, "Show the update log when an update starts", 96);
			general.Controls.Add(new Label { Text = "Web access timeout (seconds):", Location = new Point(12, 134), AutoSize = true });
			// Reset clamps stored values into 7 to c_MaxWebAccessTimeout, because NumericUpDown
			// throws for a value outside its range.
			nudWebAccessTimeout = new NumericUpDown { Name = "nudWebAccessTimeout", Location = new Point(240, 130), Width = 80, Minimum = 7, Maximum = ProgramOptions.c_MaxWebAccessTimeout };
			general.Controls.Add(new Label { Text = "Font:", Location = new Point(12, 170), AutoSize = true });
			// DropDownList limits the choice to installed font families; a saved font that is not
			// among them leaves nothing selected.
			cbFontNames = new ComboBox { Name = "cbFontNames", Location = new Point(60, 166), Width = 260, DropDownStyle = ComboBoxStyle.DropDownList };
			foreach (FontFamily ff in FontFamily.Families)
				cbFontNames.Items.Add(ff.Name);
			nudFontSize = new NumericUpDown { Name = "nudFontSize", Location = new Point(330, 166), Width = 60, Minimum = 6, Maximum = 24 };
			general.Controls.AddRange(new Control[] { nudWebAccessTimeout, cbFontNames, nudFontSize });

			TabPage folders = new TabPage("Folders");
			fgDirectories = NewGrid(folders, new Size(400, 284), Strings.OptionsDialog.fgDirectories.Col1);
			btnAddDir = new Button { Image = Resources.folder_add, Location = new Point(420, 8), Size = new Size(32, 32) };
			btnDelDir = new Button { Image = Resources.folder_delete, Location = new Point(420, 46), Size = new Size(32, 32) };
			btnAddDir.Click += btnAddDir_Click;
			// Removes the current row only when it is a data row and not the caption row.
			btnDelDir.Click += delegate
			{
				if (fgDirectories.Row >= fgDirectories.Rows.Fixed)
					fgDirectories.Rows.Remove(fgDirectories.Row);
			};
			folders.Controls.AddRange(new Control[] { btnAddDir, btnDelDir });

			TabPage warnings = new TabPage("Warnings");
			fgWarnings = NewGrid(warnings, new Size(484, 284), Strings.OptionsDialog.fgWarnings.Col1, Strings.OptionsDialog.fgWarnings.Col2);

			TabPage platforms = new TabPage("Platforms");
			fgPlatformFilters = NewGrid(platforms, new Size(484, 284), Strings.OptionsDialog.fgPlatformFilters.Col1, Strings.OptionsDialog.fgPlatformFilters.Col2);

			tcOptions.TabPages.AddRange(new TabPage[] { general, folders, warnings, platforms });
			lnkReset = new LinkLabel { Name = "lnkReset", Text = "Reset", Location = new Point(12, 346), AutoSize = true };
			// Refills only the visible tab from a fresh options object; the edited options stay
			// unchanged until OK.
			lnkReset.LinkClicked += delegate { Reset(tcOptions.SelectedIndex, new ProgramOptions()); };
			Button btnOk = new Button { Text = Strings.MessageForm.ButtonOK, DialogResult = DialogResult.OK, Location = new Point(332, 342), Size = new Size(87, 26) };
			Button btnCancel = new Button { Text = Strings.MessageForm.ButtonCancel, DialogResult = DialogResult.Cancel, Location = new Point(425, 342), Size = new Size(87, 26) };
			Controls.AddRange(new Control[] { tcOptions, lnkReset, btnOk, btnCancel });
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			C1.C1Preview.Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(OptionsDialog));

			// Tab indexes 0 to 3 match the cases in Reset, so each page starts from the given
			// options.
			for (int tab = 0; tab < tcOptions.TabCount; tab++)
				Reset(tab, options);
		}

		private static CheckBox AddCheck(TabPage page, string text, int top)
		{
			CheckBox cb = new CheckBox { Text = text, Location = new Point(12, top), AutoSize = true };
			page.Controls.Add(cb);
			return cb;
		}

		// a grid of captioned columns; a second column holds check boxes
		private static C1FlexGrid NewGrid(TabPage page, Size size, params string[] captions)
		{
			C1FlexGrid grid = new C1FlexGrid { Location = new Point(8, 8), Size = size, ExtendLastCol = true };
			// Only the fixed caption row; Reset trims back to it before adding data rows.
			grid.Rows.Count = 1;
			grid.Cols.Count = captions.Length;
			grid.Cols.Fixed = 0;
			for (int c = 0; c < captions.Length; c++)
				grid.Cols[c].Caption = captions[c];
			grid.Cols[0].AllowEditing = false;
			// With a check column, the text column is 380 pixels and ExtendLastCol gives the rest
			// to the check column; alone, it takes the grid's width.
			grid.Cols[0].Width = captions.Length > 1 ? 380 : size.Width;
			if (captions.Length > 1)
				grid.Cols[1].DataType = typeof(bool);
			page.Controls.Add(grid);
			return grid;
		}

		// shows the options of one tab
		private void Reset(int tab, ProgramOptions options)
		{
			switch (tab)
			{
				case 0:
					// The box shows the inverse of ViewAllProducts, and Apply inverts it back.
					cbViewInstalledProductsOnly.Checked = !options.ViewAllProducts;
					cbShowLegacyProducts.Checked = options.ShowLegacyProducts;
					cbAutomaticallyCheckAvailableVersionsOnStartup.Checked = options.AutomaticallyCheckAvailableVersionsOnStartup;
					cbShowUpdateLogWindowWhenUpdatingStarts.Checked = options.ShowUpdateLogWindowWhenUpdatingStarts;
					// Clamped into the control's range: a stored timeout of 3 shows as 7.
					nudWebAccessTimeout.Value = Math.Max(nudWebAccessTimeout.Minimum, Math.Min(nudWebAccessTimeout.Maximum, options.WebAccessTimeout));
					cbFontNames.SelectedItem = cbFontNames.Items.Contains(options.FontName) ? options.FontName : null;
					nudFontSize.Value = Math.Max(nudFontSize.Minimum, Math.Min(nudFontSize.Maximum, options.FontSize));
					break;
				case 1:
					fgDirectories.Rows.Count = 1;
					foreach (string dir in options.Directories)
						fgDirectories.AddItem(new object[] { dir });
					break;
				case 2:
					fgWarnings.Rows.Count = 1;
					foreach (KeyValuePair<StringsEtc.MessageKey, string> km in StringsEtc.KeyedMessages)
					{
						if (km.Key == StringsEtc.MessageKey.None)
							continue;
						// Every keyed message except None becomes a row, ticked when its key name
						// is in SuppressMessages.
						fgWarnings.AddItem(new object[] { km.Value, options.SuppressMessages.Contains(km.Key.ToString()) });
						fgWarnings.Rows[fgWarnings.Rows.Count - 1].UserData = km.Key;
					}
					break;
				case 3:
					fgPlatformFilters.Rows.Count = 1;
					foreach (PlatformFilter pf in UpdateEngine.ValidPlatformFilters)
					{
						// An empty active list stands for all platforms, so in that case every row
						// is ticked.
						fgPlatformFilters.AddItem(new object[] { pf.ToString(), options.ActivePlatformFilters.Count == 0 || options.ActivePlatformFilters.Contains(pf) });
						fgPlatformFilters.Rows[fgPlatformFilters.Rows.Count - 1].UserData = pf;
					}
					break;
			}
		}

		private void btnAddDir_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				if (dlg.ShowDialog(this) == DialogResult.OK)
					fgDirectories.AddItem(new object[] { dlg.SelectedPath });
			}
		}

		// keeps what the dialog shows in the options
		private void Apply(ProgramOptions options)
		{
			options.ViewAllProducts = !cbViewInstalledProductsOnly.Checked;
			options.ShowLegacyProducts = cbShowLegacyProducts.Checked;
			options.AutomaticallyCheckAvailableVersionsOnStartup = cbAutomaticallyCheckAvailableVersionsOnStartup.Checked;
			options.ShowUpdateLogWindowWhenUpdatingStarts = cbShowUpdateLogWindowWhenUpdatingStarts.Checked;
			options.WebAccessTimeout = (int)nudWebAccessTimeout.Value;
			// Without a selection the font name already in the options is kept.
			if (cbFontNames.SelectedItem != null)
				options.FontName = (string)cbFontNames.SelectedItem;
			options.FontSize = (int)nudFontSize.Value;

			// The lists are rebuilt from the grids rather than merged, so a removed row drops its
			// folder or suppression.
			options.Directories.Clear();
			for (int r = fgDirectories.Rows.Fixed; r < fgDirectories.Rows.Count; r++)
				options.Directories.Add((string)fgDirectories[r, 0]);

			options.SuppressMessages.Clear();
			// true.Equals counts any value that is not true, null included, as unticked.
			for (int r = fgWarnings.Rows.Fixed; r < fgWarnings.Rows.Count; r++)
				if (true.Equals(fgWarnings[r, 1]))
					options.SuppressMessages.Add(fgWarnings.Rows[r].UserData.ToString());

			List<PlatformFilter> active = new List<PlatformFilter>();
			for (int r = fgPlatformFilters.Rows.Fixed; r < fgPlatformFilters.Rows.Count; r++)
				if (true.Equals(fgPlatformFilters[r, 1]))
					active.Add((PlatformFilter)fgPlatformFilters.Rows[r].UserData);
			// Unticking every platform only warns, through a suppressible message; the empty list
			// is then stored, which Reset shows as all ticked.
			if (active.Count == 0 && UpdateEngine.ValidPlatformFilters.Count > 0)
				MessageForm.Show(this, MessageForm.Caption.Warning, Strings.OptionsDialog.NoPlatformsWarning,
					MessageBoxButtons.OK, MessageBoxIcon.Warning, StringsEtc.MessageKey.WarnOnNoPlatformFilters);
			// Ticking every platform is also stored as the empty list: 3 of 3 ticked gives an
			// empty list.
			if (active.Count == UpdateEngine.ValidPlatformFilters.Count)
				active.Clear(); // all platforms
			// Compares the platforms as sets, ignoring order; the notice appears and the list is
			// replaced only when they differ.
			if (!new HashSet<PlatformFilter>(active).SetEquals(options.ActivePlatformFilters))
			{
				MessageForm.Show(this, MessageForm.Caption.Message, Strings.OptionsDialog.PlatformsChangedWarning,
					MessageBoxButtons.OK, MessageBoxIcon.Information, StringsEtc.MessageKey.WarnOnPlatformsChanged);
				options.ActivePlatformFilters.Clear();
				options.ActivePlatformFilters.AddRange(active);
			}
		}

		/// <summary>
		/// Shows the options; true when they were changed with OK.
		/// </summary>
		public static bool DoEditOptions(ProgramOptions options)
		{
			using (OptionsDialog dlg = new OptionsDialog(options))
			{
				// Cancel or closing the window leaves the options unchanged; Apply runs after the
				// dialog closes but before it is disposed, while its controls still hold the
				// edited values.
				if (dlg.ShowDialog() != DialogResult.OK)
					return false;
				dlg.Apply(options);
				return true;
			}
		}
	}
}
