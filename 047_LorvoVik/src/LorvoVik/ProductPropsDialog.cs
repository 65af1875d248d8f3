/*
 * Builds a read-only grid of name and value rows for one product and shows it as a modal dialog.
 * ShowProductProps is the entry point; the private constructor fills every row before the grid is
 * added to the form, and Add appends one row per pair.
 */
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;

namespace LorvoVik
{
	/// <summary>
	/// Shows what the program knows of a product: its identity, builds, installed files and the
	/// items of its groups.
	/// </summary>
	public class ProductPropsDialog : BaseForm
	{
		private C1FlexGrid fgProps;

		private ProductPropsDialog(Product p)
		{
			Text = p.Name;
			ShowInTaskbar = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(640, 380);
			fgProps = new C1FlexGrid { Dock = DockStyle.Fill, AllowEditing = false, ExtendLastCol = true };
			fgProps.Cols.Count = 2;
			fgProps.Cols.Fixed = 0;
			// Only the header row exists at first. Each Add appends after it, so rows run:
			// identity, then build and licence texts, then each group's local main files and
			// items.
			fgProps.Rows.Count = 1;
			fgProps.Cols[0].Caption = Strings.ProductPropsDialog.fgProps.Col1;
			fgProps.Cols[0].Width = 180;
			Add("Prefix", p.Prefix);
			Add("Guid", p.Guid.ToString());
			Add("Studio", p.Studio == null ? string.Empty : p.Studio.Name);
			Add("Platform", new PlatformFilter(p.Platform, p.PlatformVersion).ToString());
			Add(Strings.MainForm.ColHdrInstalledVersion, UpdateEngine.GetInstalledBuildText(p));
			Add(Strings.MainForm.ColHdrLicense, UpdateEngine.GetProductLicensedText(p));
			Add(Strings.MainForm.ColHdrAvailableVersion, UpdateEngine.GetAvailableBuildText(p));
			Add(Strings.MainForm.ColHdrAvailableLicensedVersion, UpdateEngine.GetAvailableLicensedBuildText(p));
			foreach (ProductItemGroup g in p.Groups)
			{
				foreach (string file in g.LocalMainFiles)
					Add(g.Name, file);
				// An item row is labelled with the display name for pi.Type and shows the item's
				// ZipPath.
				foreach (ProductItem pi in g.Items)
					Add(StringsEtc.ProductItemTypeNames[pi.Type], pi.ZipPath);
			}
			Controls.Add(fgProps);
		}

		private void Add(string name, string value)
		{
			fgProps.AddItem(new object[] { name, value });
		}

		public static void ShowProductProps(Product p)
		{
			// A null product shows nothing.
			if (p == null)
				return;
			using (ProductPropsDialog dlg = new ProductPropsDialog(p))
				dlg.ShowDialog();
		}
	}
}
