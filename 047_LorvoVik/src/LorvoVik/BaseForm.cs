using System;
using System.Drawing;
using System.Windows.Forms;
using LorvoVik.Options;

namespace LorvoVik
{
	/// <summary>
	/// The base of the program's windows: each keeps its place (and what a form adds to its
	/// FormResolutionParams) in the program options, for each screen resolution.
	/// </summary>
	public class BaseForm : Form
	{
		private static string Resolution
		{
			get
			{
				Size s = Screen.PrimaryScreen.Bounds.Size;
				return string.Format("{0}x{1}", s.Width, s.Height);
			}
		}

		protected virtual FormResolutionParams CreateFormResolutionParams()
		{
			return new FormResolutionParams();
		}

		protected virtual void LoadFormResolutionParams(FormResolutionParams frp)
		{
			Rectangle bounds = new Rectangle(frp.Left, frp.Top, frp.Width, frp.Height);
			if (bounds.Width > 0 && bounds.Height > 0 && Screen.PrimaryScreen.WorkingArea.IntersectsWith(bounds))
			{
				StartPosition = FormStartPosition.Manual;
				Bounds = bounds;
			}
			if (frp.Maximized)
				WindowState = FormWindowState.Maximized;
		}

		protected virtual void SaveFormResolutionParams(FormResolutionParams frp)
		{
			Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
			frp.Left = bounds.Left;
			frp.Top = bounds.Top;
			frp.Width = bounds.Width;
			frp.Height = bounds.Height;
			frp.Maximized = WindowState == FormWindowState.Maximized;
		}

		protected override void OnLoad(EventArgs e)
		{
			ProgramOptions options = ProgramOptions.Instance;
			FormResolutionParams frp = options == null ? null : options.FindFormParams(GetType().Name, Resolution);
			if (frp != null)
				LoadFormResolutionParams(frp);
			base.OnLoad(e);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			ProgramOptions options = ProgramOptions.Instance;
			if (options != null)
			{
				FormResolutionParams frp = CreateFormResolutionParams();
				frp.Form = GetType().Name;
				frp.Resolution = Resolution;
				SaveFormResolutionParams(frp);
				options.SetFormParams(frp);
			}
			base.OnFormClosed(e);
		}
	}
}
