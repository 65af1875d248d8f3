using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.C1Flash.SlideDesigner
{
	/// <summary>
	/// Summary description for HeaderFooter form.
	/// </summary>
	internal class HeaderFooter : System.Windows.Forms.Form
	{
		#region private class members

		//the instance of owner form
		private SlideDesigner _owner;
		private System.Windows.Forms.CheckBox chkHeader;
		private System.Windows.Forms.TextBox txtHeader;
		private System.Windows.Forms.CheckBox chkFooter;
		private System.Windows.Forms.TextBox txtFooter;
		private System.Windows.Forms.CheckBox chkPageNum;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button button1;
		private System.ComponentModel.Container components = null;

		//mark the initializing
		private bool _initializing;

		#endregion

		#region constructor and destructor

		/// <summary>
		/// Constructor of HeaderFooter form
		/// </summary>
		/// <param name="owner">The owner of the form</param>
		public HeaderFooter(SlideDesigner owner)
		{
			// The owner must not be null; OnLoad and the OK handler read its header, footer and
			// page number.
			_owner = owner;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Runs after InitializeComponent so that the controls it localizes already exist.
			C1.Util.Localization.C1Localizer.LocalizeForm(this, this.components);

		}

		/// <summary>
		/// Releases the components used by the form.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
            // components starts as null and may stay null.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
		}



		#endregion

		#region designer-generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.chkHeader = new System.Windows.Forms.CheckBox();
			this.txtHeader = new System.Windows.Forms.TextBox();
			this.chkFooter = new System.Windows.Forms.CheckBox();
			this.txtFooter = new System.Windows.Forms.TextBox();
			this.chkPageNum = new System.Windows.Forms.CheckBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.button1 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// chkHeader
			// 
			this.chkHeader.Location = new System.Drawing.Point(23, 22);
			this.chkHeader.Name = "chkHeader";
			this.chkHeader.Size = new System.Drawing.Size(85, 15);
			this.chkHeader.TabIndex = 0;
			this.chkHeader.Text = "Header";
			// 
			// txtHeader
			// 
			this.txtHeader.Location = new System.Drawing.Point(39, 43);
			this.txtHeader.Name = "txtHeader";
			this.txtHeader.Size = new System.Drawing.Size(259, 20);
			this.txtHeader.TabIndex = 1;
			this.txtHeader.Text = "";
			// 
			// chkFooter
			// 
			this.chkFooter.Location = new System.Drawing.Point(23, 77);
			this.chkFooter.Name = "chkFooter";
			this.chkFooter.Size = new System.Drawing.Size(85, 15);
			this.chkFooter.TabIndex = 2;
			this.chkFooter.Text = "Footer";
			// 
			// txtFooter
			// 
			this.txtFooter.Location = new System.Drawing.Point(39, 97);
			this.txtFooter.Name = "txtFooter";
			this.txtFooter.Size = new System.Drawing.Size(257, 20);
			this.txtFooter.TabIndex = 3;
			this.txtFooter.Text = "";
			// 
			// chkPageNum
			// 
			this.chkPageNum.Location = new System.Drawing.Point(23, 132);
			this.chkPageNum.Name = "chkPageNum";
			this.chkPageNum.Size = new System.Drawing.Size(115, 19);
			this.chkPageNum.TabIndex = 4;
			this.chkPageNum.Text = "Page Number";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(229, 180);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(83, 22);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "&Cancel";
			// 
			// groupBox2
			// 
			this.groupBox2.Location = new System.Drawing.Point(11, 162);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(302, 5);
			this.groupBox2.TabIndex = 14;
			this.groupBox2.TabStop = false;
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(135, 180);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(84, 22);
			this.button1.TabIndex = 5;
			this.button1.Text = "&OK";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// HeaderFooter
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(323, 210);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnCancel,
																		  this.groupBox2,
																		  this.button1,
																		  this.chkPageNum,
																		  this.txtFooter,
																		  this.chkFooter,
																		  this.txtHeader,
																		  this.chkHeader});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "HeaderFooter";
			this.Text = "Header & Footer";
			this.ResumeLayout(false);

        }
		#endregion

		#region overriden event handler

		/// <summary>
		/// Fill the controls with the owner's current header and footer settings
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			// The controls are filled after the base load, from the owner's current state each
			// time the form loads.
			base.OnLoad (e);

			_initializing = true;
			
			//check if show header or not
			chkHeader.Checked = _owner._header.Visible;
			
			//get current header string
			txtHeader.Text = _owner._header.Text;

			//check if show footer or not
			chkFooter.Checked = _owner._footer.Visible;
			
			//get current footer string
			txtFooter.Text = _owner._footer.Text;

			//check if show page number or not
			chkPageNum.Checked = _owner._pageNumber.Visible;
			
			_initializing = false;
		}


		/// <summary>
		/// Click Ok button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button1_Click(object sender, System.EventArgs e)
		{
			// Only the OK handler copies values back. Cancel closes without touching the owner.
			_owner._header.Visible = chkHeader.Checked;
			_owner._header.Text = txtHeader.Text;

			_owner._footer.Visible = chkFooter.Checked;
			_owner._footer.Text = txtFooter.Text;

			_owner._pageNumber.Visible = chkPageNum.Checked;

			// Called last so that it sees every new value; the OK button's DialogResult then
			// closes the form.
			_owner.AddHeaderFooter(false);
		}

		#endregion
	}
}
