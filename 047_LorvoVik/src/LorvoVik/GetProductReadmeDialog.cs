/*
 * Shows a small modeless window and, on the same thread, calls UpdateEngine.GetProductTextFile
 * with the window as its callback object. The engine can read Cancelled, which the Cancel button
 * sets. The window is disposed as soon as the call returns.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorvoVik
{
	/// <summary>
	/// Gets a readme of a product from the service (from the product's latest drop archive)
	/// while showing a window whose Cancel button aborts the call.
	/// </summary>
	public class GetProductReadmeDialog : Form, UpdateEngine.IWebOperationCallback
	{
		private bool _cancelled;

		private GetProductReadmeDialog(Product product, string fileName)
		{
			Text = product.Name;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(360, 78);
			Label lblFile = new Label { Text = string.Format(Strings.LoadProgress.ProcessingFmt, fileName), Location = new Point(12, 12), Size = new Size(336, 18), AutoEllipsis = true };
			Button btnCancel = new Button { Text = Strings.MessageForm.ButtonCancel, Location = new Point(261, 42), Size = new Size(87, 26) };
			btnCancel.Click += delegate { _cancelled = true; };
			Controls.Add(lblFile);
			Controls.Add(btnCancel);
		}

		bool UpdateEngine.IWebOperationCallback.Cancelled
		{
			get { return _cancelled; }
		}

		public static UpdateEngine.Result DoGetReadme(Product product, string fileName, out string readme)
		{
			using (GetProductReadmeDialog dlg = new GetProductReadmeDialog(product, fileName))
			{
				// Shown modelessly so that execution goes on to the engine call below; Refresh
				// paints the window before that call takes over the thread.
				dlg.Show();
				dlg.Refresh();
				UpdateEngine.Result res = UpdateEngine.GetProductTextFile(true, product.DropPrefix, 0, 0, fileName, dlg, out readme);
				// A call that succeeds but finds no such file is still returned as an error.
				if (res.Code == UpdateEngine.ResultCodeEnum.Success && readme == null)
					res = new UpdateEngine.Result(Strings.UpdateEngine.Errors.NoReadmeFound);
				return res;
			}
		}
	}
}
