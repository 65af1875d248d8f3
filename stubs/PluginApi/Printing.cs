// Stand-in for the browser plug-in's printing API (System.Windows.Printing), which WPF lacks: the
// pages that the caller hands in through PrintPage are printed with WPF's print dialog.
using System;
using System.Windows.Controls;
using System.Windows.Documents;

namespace System.Windows.Printing
{
	/// <summary>Prints a document page by page; the caller supplies each page in <see cref="PrintPage"/>.</summary>
	public class PrintDocument
	{
		public event EventHandler<PrintPageEventArgs> PrintPage;

		/// <summary>Asks for a printer, then raises <see cref="PrintPage"/> until no more pages follow.</summary>
		public void Print(string documentName)
		{
			var dialog = new PrintDialog();
			if (dialog.ShowDialog() != true)
				return;
			var area = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
			var document = new FixedDocument();
			PrintPageEventArgs e;
			do
			{
				e = new PrintPageEventArgs(area);
				if (PrintPage != null)
					PrintPage(this, e);
				var page = new FixedPage { Width = area.Width, Height = area.Height };
				if (e.PageVisual != null)
					page.Children.Add(e.PageVisual);
				document.Pages.Add(new PageContent { Child = page });
			}
			while (e.HasMorePages);
			dialog.PrintDocument(document.DocumentPaginator, documentName);
		}
	}

	/// <summary>One page to print: the caller sets its visual and whether more pages follow.</summary>
	public sealed class PrintPageEventArgs : EventArgs
	{
		internal PrintPageEventArgs(Size printableArea)
		{
			PrintableArea = printableArea;
		}

		/// <summary>The size of the printable part of the page, in pixels.</summary>
		public Size PrintableArea { get; private set; }

		public UIElement PageVisual { get; set; }

		public bool HasMorePages { get; set; }
	}
}
