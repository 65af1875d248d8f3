using System;
using System.Drawing;
using System.Windows.Forms;

namespace LorvoVik
{
	/// <summary>
	/// Shows the progress of a long operation that runs on the UI thread (loading the product
	/// list, searching for installed products). It appears once the operation has taken longer than
	/// the delay given, or at once when a Log call asks for it; Cancel makes LogDir return true.
	/// </summary>
	public class ProgressDialog : Form
	{
		private readonly Form _owner;
		private readonly DateTime _showAt;
		private bool _cancelled;
		private Label lblCaption;
		private Label lblTop;
		private Label lblBottom;
		private ProgressBar pbProgress;
		private Button btnCancel;

		public ProgressDialog(Form owner, int showDelay)
		{
			_owner = owner;
			_showAt = DateTime.Now.AddMilliseconds(showDelay);
			Text = Strings.ElveRaLongName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ControlBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(460, 140);
			lblCaption = new Label { Location = new Point(12, 10), Size = new Size(436, 18), Font = new Font(Font, FontStyle.Bold) };
			lblTop = new Label { Location = new Point(12, 32), Size = new Size(436, 18), AutoEllipsis = true };
			lblBottom = new Label { Location = new Point(12, 54), Size = new Size(436, 18), AutoEllipsis = true };
			pbProgress = new ProgressBar { Location = new Point(12, 78), Size = new Size(436, 16) };
			btnCancel = new Button { Text = Strings.MessageForm.ButtonCancel, Location = new Point(361, 104), Size = new Size(87, 26) };
			btnCancel.Click += delegate { _cancelled = true; };
			Controls.AddRange(new Control[] { lblCaption, lblTop, lblBottom, pbProgress, btnCancel });
		}

		public bool Cancelled { get { return _cancelled; } }

		public void LogCaption(string text, bool showNow)
		{
			SetText(lblCaption, text, showNow);
		}

		public void LogTopText(string text, bool showNow)
		{
			SetText(lblTop, text, showNow);
		}

		public void LogBottomText(string text, bool showNow)
		{
			SetText(lblBottom, text, showNow);
		}

		public void LogPercent(int percent)
		{
			pbProgress.Value = Math.Max(0, Math.Min(100, percent));
			ShowIfDue(false);
		}

		/// <summary>
		/// Shows the folder being scanned (a root folder above the others); true when the user cancelled.
		/// </summary>
		public bool LogDir(string path, bool isRoot)
		{
			if (isRoot)
				SetText(lblTop, string.Format(Strings.LoadProgress.ScanRootDirFmt, path), false);
			else
				SetText(lblBottom, path, false);
			return _cancelled;
		}

		private void SetText(Label label, string text, bool showNow)
		{
			label.Text = text;
			ShowIfDue(showNow);
			if (Visible)
				label.Refresh();
		}

		private void ShowIfDue(bool showNow)
		{
			if (!Visible && !IsDisposed && (showNow || DateTime.Now >= _showAt))
			{
				if (_owner != null && _owner.Visible)
					Show(_owner);
				else
					Show();
				Refresh();
			}
		}
	}
}
