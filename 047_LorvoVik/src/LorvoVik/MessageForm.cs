/*
 * Builds a message dialog in code, sizes it to the measured text and shows it through the static
 * Show methods. The button set comes from GetResults, and its first entry is both the default
 * button and the answer given, without showing anything, for a message whose key is in the
 * options' SuppressMessages list. Suppression needs a key other than None and loaded options.
 * Ticking the box records the key only when the user also picks that first answer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LorvoVik.Options;
using LorvoVik.Properties;

namespace LorvoVik
{
	/// <summary>
	/// The program's message box. A message shown with a key can be suppressed with its "do not
	/// show again" box; a suppressed message is not shown and answers with its first button.
	/// </summary>
	public class MessageForm : BaseForm
	{
		/// <summary>
		/// Selects the title text; Fatal also turns the Error icon into the stop image.
		/// </summary>
		public enum Caption
		{
			Message,
			Warning,
			Confirm,
			Error,
			Fatal,
		}

		private PictureBox picIcon;
		private Label lblText;
		private CheckBox chkDoNotShowAgain;
		private FlowLayoutPanel pnlButtons;
		private ToolTip ttMessage;

		private MessageForm(Caption caption, string text, MessageBoxButtons buttons, MessageBoxIcon icon, bool canSuppress)
		{
			ttMessage = new ToolTip();
			Text = GetCaptionText(caption);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;

			picIcon = new PictureBox { Image = GetIcon(caption, icon), Location = new Point(12, 12), Size = new Size(32, 32) };
			// The text takes the icon's place on the left when the icon kind has no image.
			int left = picIcon.Image == null ? 12 : 56;
			// Wrapped at 420 pixels, so long text grows downward; the label then gets 4 pixels of
			// slack and is at least 200 by 32.
			Size textSize = TextRenderer.MeasureText(text, Font, new Size(420, 0), TextFormatFlags.WordBreak);
			lblText = new Label { Name = "lblText", Text = text, Location = new Point(left, 12), Size = new Size(Math.Max(textSize.Width + 4, 200), Math.Max(textSize.Height + 4, 32)) };
			chkDoNotShowAgain = new CheckBox { Name = "chkDoNotShowAgain", Text = "Do not show this message again", AutoSize = true, Visible = canSuppress, Location = new Point(left, lblText.Bottom + 10) };
			pnlButtons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Height = 40, Dock = DockStyle.Bottom, Padding = new Padding(6) };

			List<DialogResult> results = GetResults(buttons);
			// Added from last to first into a right-to-left panel, so the buttons read from left
			// to right in GetResults order.
			for (int i = results.Count - 1; i >= 0; i--)
			{
				Button b = new Button { Text = GetButtonText(results[i]), DialogResult = results[i], Width = 87 };
				pnlButtons.Controls.Add(b);
				if (i == 0)
					AcceptButton = b;
				// Escape maps to Cancel or No; for YesNoCancel the loop reaches No after Cancel,
				// so No wins; a single button serves both roles, and AbortRetryIgnore gets none.
				if (results[i] == DialogResult.Cancel || results[i] == DialogResult.No || results.Count == 1)
					CancelButton = b;
			}

			Controls.AddRange(new Control[] { picIcon, lblText, chkDoNotShowAgain, pnlButtons });
			int contentBottom = canSuppress ? chkDoNotShowAgain.Bottom : lblText.Bottom;
			// The width fits every button: three buttons need at least 3 * 93 + 20 = 299 pixels
			// even when the text is narrower.
			ClientSize = new Size(Math.Max(lblText.Right + 12, results.Count * 93 + 20), contentBottom + 12 + pnlButtons.Height);
			C1.C1Preview.Localization.StringsManager.LocalizeControl(typeof(Strings), this, typeof(MessageForm));
		}

		public static DialogResult Show(IWin32Window owner, Caption caption, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return Show(owner, caption, text, buttons, icon, StringsEtc.MessageKey.None);
		}

		public static DialogResult Show(IWin32Window owner, Caption caption, string text, MessageBoxButtons buttons, MessageBoxIcon icon, StringsEtc.MessageKey key)
		{
			ProgramOptions options = ProgramOptions.Instance;
			bool canSuppress = key != StringsEtc.MessageKey.None && options != null;
			DialogResult first = GetResults(buttons)[0];
			// A suppressed message answers with the first result, e.g. OK for OKCancel or Yes for
			// YesNo.
			if (canSuppress && options.SuppressMessages.Contains(key.ToString()))
				return first;

			using (MessageForm form = new MessageForm(caption, text, buttons, icon, canSuppress))
			{
				DialogResult result = owner == null ? form.ShowDialog() : form.ShowDialog(owner);
				// Only a first-button answer is remembered, so a suppressed message can never
				// answer with No or Cancel.
				if (canSuppress && form.chkDoNotShowAgain.Checked && result == first)
					options.SuppressMessages.Add(key.ToString());
				return result;
			}
		}

		/// <summary>
		/// Index 0 is the default and the suppressed answer; any other button set falls back to OK
		/// alone.
		/// </summary>
		private static List<DialogResult> GetResults(MessageBoxButtons buttons)
		{
			switch (buttons)
			{
				case MessageBoxButtons.OKCancel: return new List<DialogResult> { DialogResult.OK, DialogResult.Cancel };
				case MessageBoxButtons.YesNo: return new List<DialogResult> { DialogResult.Yes, DialogResult.No };
				case MessageBoxButtons.YesNoCancel: return new List<DialogResult> { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
				case MessageBoxButtons.RetryCancel: return new List<DialogResult> { DialogResult.Retry, DialogResult.Cancel };
				case MessageBoxButtons.AbortRetryIgnore: return new List<DialogResult> { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
				default: return new List<DialogResult> { DialogResult.OK };
			}
		}

		private static string GetButtonText(DialogResult result)
		{
			switch (result)
			{
				case DialogResult.Cancel: return Strings.MessageForm.ButtonCancel;
				case DialogResult.Abort: return Strings.MessageForm.ButtonAbort;
				case DialogResult.Retry: return Strings.MessageForm.ButtonRetry;
				case DialogResult.Ignore: return Strings.MessageForm.ButtonIgnore;
				case DialogResult.Yes: return Strings.MessageForm.ButtonYes;
				case DialogResult.No: return Strings.MessageForm.ButtonNo;
				default: return Strings.MessageForm.ButtonOK;
			}
		}

		internal static string GetCaptionText(Caption caption)
		{
			switch (caption)
			{
				case Caption.Warning: return Strings.Captions.Warning;
				case Caption.Confirm: return Strings.Captions.Confirm;
				case Caption.Error: return Strings.Captions.Error;
				case Caption.Fatal: return Strings.Captions.Fatal;
				default: return Strings.Captions.Message;
			}
		}

		private static Image GetIcon(Caption caption, MessageBoxIcon icon)
		{
			switch (icon)
			{
				// Error draws the stop image only for a Fatal caption.
				case MessageBoxIcon.Error: return caption == Caption.Fatal ? Resources.stop32 : Resources.error32;
				case MessageBoxIcon.Warning: return Resources.warn32;
				case MessageBoxIcon.Question: return Resources.question32;
				case MessageBoxIcon.Information: return Resources.info32;
				default: return null;
			}
		}
	}
}
