/*
 * Shows a modal window that downloads one URL into a file on a worker thread and returns how it
 * ended. DoDownload builds the dialog and blocks in ShowDialog. OnShown starts the thread, which
 * runs Downloader.Download, writes the bytes, stores the result in a field and then closes the
 * form through BeginInvoke. Progress callbacks arrive on the worker thread and reach the controls
 * the same way. Cancel and the close box only ask the downloader to stop; the window stays open
 * until the worker thread closes it, so the result is stored before ShowDialog returns.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace LorvoVik
{
	/// <summary>
	/// Downloads a file to disk while showing the progress and the time left; Cancel (when
	/// allowed) stops the download.
	/// </summary>
	public class DownloadDialog : Form
	{
		private readonly string _url;
		private readonly string _fileName;
		private readonly Downloader _downloader = new Downloader();
		/// <summary>
		/// Taken when the dialog is built; the time-left estimate measures the elapsed time from
		/// here.
		/// </summary>
		private readonly DateTime _start = DateTime.Now;
		/// <summary>
		/// Starts as Aborted and is replaced by the worker thread just before it closes the dialog.
		/// </summary>
		private UpdateEngine.Result _result = UpdateEngine.Result.Aborted;
		private Label lblUrl;
		private Label lblTimeLeft;
		private ProgressBar pbDownload;
		private Button btnCancel;

		private DownloadDialog(string url, string fileName, bool allowCancel)
		{
			_url = url;
			_fileName = fileName;
			Text = string.Format(Strings.MainForm.DownloadingProduct, Path.GetFileName(fileName));
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			// When cancel is not allowed, there is no close box and the Cancel button is disabled,
			// so the window offers no way to stop the download.
			ControlBox = allowCancel;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(460, 112);
			lblUrl = new Label { Text = url, Location = new Point(12, 10), Size = new Size(436, 18), AutoEllipsis = true };
			pbDownload = new ProgressBar { Location = new Point(12, 34), Size = new Size(436, 16) };
			lblTimeLeft = new Label { Location = new Point(12, 56), Size = new Size(436, 18) };
			btnCancel = new Button { Text = Strings.MessageForm.ButtonCancel, Location = new Point(361, 78), Size = new Size(87, 26), Enabled = allowCancel };
			btnCancel.Click += delegate { _downloader.Stop(); };
			Controls.AddRange(new Control[] { lblUrl, pbDownload, lblTimeLeft, btnCancel });
		}

		public static UpdateEngine.Result DoDownload(string url, string fileName, bool allowCancel)
		{
			using (DownloadDialog dlg = new DownloadDialog(url, fileName, allowCancel))
			{
				dlg.ShowDialog();
				return dlg._result;
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// Started once the window is shown, so the form already has the handle that the
			// thread's BeginInvoke calls need.
			new Thread(Download) { IsBackground = true }.Start();
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// closing by the user stops the download; the dialog closes when the download thread ends
			if (e.CloseReason == CloseReason.UserClosing && DialogResult != DialogResult.OK)
			{
				_downloader.Stop();
				e.Cancel = true;
			}
			base.OnFormClosing(e);
		}

		private void Download()
		{
			byte[] bytes;
			UpdateEngine.Result result = _downloader.Download(_url, Progress, null, out bytes);
			if (result.Code == UpdateEngine.ResultCodeEnum.Success)
			{
				try
				{
					File.WriteAllBytes(_fileName, bytes);
				}
				catch (Exception ex)
				{
					result = new UpdateEngine.Result(ex.Message);
				}
			}
			_result = result;
			BeginInvoke(new MethodInvoker(delegate
			{
				// Setting OK first makes OnFormClosing let this Close through instead of
				// cancelling it as a user close.
				DialogResult = DialogResult.OK;
				Close();
			}));
		}

		private void Progress(long bytesRead, long totalBytes, object userData)
		{
			BeginInvoke(new MethodInvoker(delegate
			{
				// With an unknown length (-1) neither the bar nor the estimate changes.
				if (totalBytes <= 0)
					return;
				pbDownload.Value = (int)(bytesRead * 100 / totalBytes);
				double seconds = (DateTime.Now - _start).TotalSeconds;
				// Assumes the rate so far holds: 25 of 100 bytes after 10 s gives 10 * 75 / 25 =
				// 30 s; with nothing read yet it shows Forever.
				lblTimeLeft.Text = FormatTimeLeft(bytesRead == 0 ? double.PositiveInfinity : seconds * (totalBytes - bytesRead) / bytesRead);
			}));
		}

		/// <summary>
		/// Uses the largest unit that is at least one: 5400 s gives 1.5 in the hours format.
		/// </summary>
		private static string FormatTimeLeft(double seconds)
		{
			if (double.IsInfinity(seconds))
				return Strings.DownloadCtl.Forever;
			if (seconds >= 3600)
				return string.Format(Strings.DownloadCtl.HoursFmt, seconds / 3600);
			if (seconds >= 60)
				return string.Format(Strings.DownloadCtl.MinutesFmt, seconds / 60);
			return string.Format(Strings.DownloadCtl.SecondsFmt, seconds);
		}
	}
}
