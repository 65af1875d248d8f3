/*
 * Shows a product's readme in a read-only text box. The text comes from a cached text file when
 * one exists, or otherwise from an asynchronous UpdateService call. When the form loads, it
 * restores its saved position, shows itself and then calls ShowReadme. ShowReadme polls the web
 * call on the UI thread and pumps messages while it waits. The shared _forceStop flag ties the
 * pieces together: closing the form or hitting the timeout sets it, and the Retry button clears it
 * and fetches again.
 */
#region Using directives

using System;
using System.IO;
using System.Threading;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;

using LorvoVik.Spyder;


#endregion

namespace LorvoVik
{
	/// <summary>
	/// Shows the readme of a product.
	/// </summary>
	public class frmReadme : System.Windows.Forms.Form, IFormPositionSaverSupport
	{
		#region Fields

		private System.Windows.Forms.Button cmdClose;
		private System.Windows.Forms.RichTextBox rtReadme;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Supplies Prefix for the cache file name and the web request, and Name for the window
		/// title.
		/// </summary>
		private C1Product _prod;
		private System.Windows.Forms.Button btnRetry;
		/// <summary>
		/// Set by a timeout or by closing the form to end the polling loop and skip showing or
		/// caching the result. Retry clears it.
		/// </summary>
		private bool _forceStop;


		#endregion

		#region Constructors

		/// <param name="main"></param>
		/// <param name="prod"></param>
		public frmReadme(frmMain main, C1Product prod)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// ShowReadme casts Owner to frmMain to reach UpdateEngine, so the owner passed here is
			// what that lookup depends on. Name is set after InitializeComponent, replacing the
			// designer's name with the product prefix.
			this.Owner = main;
			_prod = prod;
			this.Name = prod.Prefix;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmReadme));
			this.cmdClose = new System.Windows.Forms.Button();
			this.rtReadme = new System.Windows.Forms.RichTextBox();
			this.btnRetry = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// cmdClose
			// 
			this.cmdClose.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.cmdClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdClose.Location = new System.Drawing.Point(504, 340);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new System.Drawing.Size(72, 24);
			this.cmdClose.TabIndex = 2;
			this.cmdClose.Text = "Close";
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			// 
			// rtReadme
			// 
			this.rtReadme.Dock = System.Windows.Forms.DockStyle.Fill;
			this.rtReadme.Font = new System.Drawing.Font("Arial", 8.25F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.rtReadme.Location = new System.Drawing.Point(0, 0);
			this.rtReadme.Name = "rtReadme";
			this.rtReadme.ReadOnly = true;
			this.rtReadme.Size = new System.Drawing.Size(576, 335);
			this.rtReadme.TabIndex = 3;
			this.rtReadme.Text = "richTextBox1";
			// 
			// btnRetry
			// 
			this.btnRetry.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.btnRetry.Location = new System.Drawing.Point(424, 340);
			this.btnRetry.Name = "btnRetry";
			this.btnRetry.Size = new System.Drawing.Size(72, 24);
			this.btnRetry.TabIndex = 4;
			this.btnRetry.Text = "Retry";
			this.btnRetry.Click += new System.EventHandler(this.btnRetry_Click);
			// 
			// frmReadme
			// 
			this.AcceptButton = this.cmdClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(576, 365);
			this.Controls.Add(this.btnRetry);
			this.Controls.Add(this.rtReadme);
			this.Controls.Add(this.cmdClose);
			this.DockPadding.Bottom = 30;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(408, 392);
			this.Name = "frmReadme";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "VelteNor Readme";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmReadme_Closing);
			this.Load += new System.EventHandler(this.frmReadme_Load);
			this.ResumeLayout(false);
		}
		#endregion

		#region Others
		/// <summary>
		/// gets the readme from the cache or from the update service
		/// </summary>
		private void ShowReadme()
		{
			frmMain main = this.Owner as frmMain;
			string path = main.UpdateEngine.GetReadmePath();
			// No separator is inserted, so for prefix "ABC" the file is GetReadmePath() followed
			// directly by "ABC_readme.txt".
			string ReadMePath = path + _prod.Prefix + "_readme.txt";
			if (System.IO.File.Exists(ReadMePath))
			{
				// This will use the readme from the cache.
				rtReadme.LoadFile(ReadMePath, RichTextBoxStreamType.PlainText);
				return;
			}
			string msg = "";
			bool isError = false;

			rtReadme.Text = "Connecting to VelteNor...";
			// Paints the "Connecting" text now, because the control isn't repainted until DoEvents
			// runs in the loop.
			this.Refresh();
			try
			{
				UpdateService service = new UpdateService();
				service.Proxy = WebRequest.DefaultWebProxy;
				DateTime started = DateTime.Now;
				IAsyncResult ar = service.BegingetReadme(_prod.Prefix, null, null);
				int prev = 0;
				string appendNet = "...";
				// Checks every 100 ms while DoEvents keeps the form responsive. A new dot is added
				// only when the whole-second count rises: at 1 s the text reads "Connecting to
				// VelteNor [1]....", and at 3 s it has six dots.
				while(!ar.IsCompleted && !_forceStop)
				{
					System.Threading.Thread.Sleep(100);
					Application.DoEvents();
					TimeSpan ts = DateTime.Now - started;
					int elapsed = (int)ts.TotalSeconds;
					if(elapsed > prev)
					{
						prev = elapsed;
						// The strict comparison means the timeout fires once 121 whole seconds
						// have elapsed.
						if(prev > 120)
						{
							//Time out
                            rtReadme.Text = "Connecting to VelteNor...Time Out!";
							_forceStop = true;
							btnRetry.Visible = true;
							break;
						}
						else
						{
							appendNet += ".";
							string temp = System.String.Format("Connecting to VelteNor [{0}]", prev.ToString());
							temp += appendNet;
							rtReadme.Text = temp;
						}
					}
				}
				if(ar.IsCompleted)
				{
					// EndgetReadme is called only for a finished request. After a timeout or
					// close, msg stays empty and the finally block skips it.
					msg = service.EndgetReadme( ar );
				}
			}
			catch(Exception ex)
			{
				rtReadme.Text = "Error occurred while retrieving readme file. \r\n Error: " + ex.Message;
				isError = true;
				btnRetry.Visible = true;
			}
			finally
			{
				// Runs after a success only. It displays the text and writes it to the cache path,
				// so later loads read the file instead.
				if(!_forceStop && !isError)
				{
					rtReadme.Text = msg;
					try
					{
						rtReadme.SaveFile(ReadMePath, RichTextBoxStreamType.PlainText);
					}
					catch
					{
						MessageBox.Show("Error writing readme cache. Path = " + ReadMePath, "Error");
					}
				}
			}

			
		}

		//-----------------------------------------------------------------------
		private FormPositionSaver _saver;
		void IFormPositionSaverSupport.SetSaver(FormPositionSaver saver)
		{
			_saver = saver;
		}
		//-----------------------------------------------------------------------
		private void Restore()
		{
			if (_saver != null)
				_saver.FormLoad (this, null);
		}
		//-----------------------------------------------------------------------

		#endregion

		#endregion

		#region Event Handlers

		private void frmReadme_Load(object sender, System.EventArgs e)
		{
			// The saved position is applied before Show, so the form appears in place, visible
			// while the fetch runs.
			Restore();
			this.Show();
			this.Text = string.Format("Information on {0}", _prod.Name);
			btnRetry.Visible = false;
			ShowReadme();
		}
		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void frmReadme_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Because ShowReadme's loop pumps messages, this handler can run mid-fetch, and the
			// flag makes that loop exit.
			_forceStop = true;
		}

		private void btnRetry_Click(object sender, System.EventArgs e)
		{
            btnRetry.Visible = false;
			// The flag must be cleared first, or the loop would exit immediately and suppress the
			// new result.
			_forceStop = false;
			ShowReadme();
		}		
		#endregion
	}
}
