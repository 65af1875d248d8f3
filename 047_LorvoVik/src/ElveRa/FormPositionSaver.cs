using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LorvoVik
{
	/// <summary>
	/// Keeps the position, size and state of the program's windows between runs, by form name.
	/// The lines go into the [forms] section of options.cfg, one "name,left,top,width,height,state"
	/// per form.
	/// </summary>
	public class FormPositionSaver
	{
		private readonly Hashtable _data = new Hashtable();
		private Form _mainForm;

		/// <summary>
		/// Takes one saved line; lines that are not in the saved form are skipped.
		/// </summary>
		public void AddSavedData(string line)
		{
			string[] parts = line.Split(',');
			if (parts.Length == 6)
				_data[parts[0]] = line;
		}

		/// <summary>
		/// Writes the [forms] section, with the main form where it stands now.
		/// </summary>
		public void SaveData(StreamWriter writer)
		{
			if (_mainForm != null && !_mainForm.IsDisposed)
				Record(_mainForm);
			writer.WriteLine("[forms]");
			foreach (string line in _data.Values)
				writer.WriteLine(line);
			writer.WriteLine("[#forms]");
		}

		/// <summary>
		/// Puts the form where it was saved, if it was and that place is on a screen.
		/// </summary>
		public void FormLoad(object sender, EventArgs e)
		{
			Form form = (Form)sender;
			string line = _data[form.Name] as string;
			if (line == null)
				return;
			string[] parts = line.Split(',');
			int[] values = new int[4];
			for (int i = 0; i < 4; i++)
			{
				if (!int.TryParse(parts[i + 1], out values[i]))
					return;
			}
			Rectangle bounds = new Rectangle(values[0], values[1], values[2], values[3]);
			if (!Screen.GetWorkingArea(bounds).IntersectsWith(bounds))
				return;
			form.StartPosition = FormStartPosition.Manual;
			form.Bounds = bounds;
			if (parts[5] == FormWindowState.Maximized.ToString())
				form.WindowState = FormWindowState.Maximized;
		}

		/// <summary>
		/// The main form's place is saved with the options.
		/// </summary>
		public void MonitorMainForm(Form form)
		{
			_mainForm = form;
		}

		/// <summary>
		/// Restores the form's place when it loads and records it when it closes. A form that
		/// supports the saver is handed it and restores itself.
		/// </summary>
		public void MonitorForm(Form form)
		{
			IFormPositionSaverSupport support = form as IFormPositionSaverSupport;
			if (support != null)
				support.SetSaver(this);
			else
				form.Load += new EventHandler(FormLoad);
			form.Closing += delegate(object sender, CancelEventArgs e) { Record((Form)sender); };
		}

		private void Record(Form form)
		{
			Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
			_data[form.Name] = string.Format("{0},{1},{2},{3},{4},{5}", form.Name,
				bounds.Left, bounds.Top, bounds.Width, bounds.Height, form.WindowState);
		}
	}
}
