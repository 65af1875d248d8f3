/*
 * Lays out a registration form with two groups: required fields (first name, last name, email,
 * country) and optional contact fields. Each text box starts out holding its own field name as
 * text, and the country combo shows a "Choose Country" prompt. The form holds only designer
 * layout, with no event handlers or code that reads the values.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LorvoVik
{
	public class frmReg : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox grpOptional;
		private System.Windows.Forms.TextBox txtAddress;
		private System.Windows.Forms.TextBox txtPhone;
		private System.Windows.Forms.TextBox txtFax;
		private System.Windows.Forms.TextBox txtState;
		private System.Windows.Forms.TextBox txtZip;
		private System.Windows.Forms.TextBox txtAddress2;
		private System.Windows.Forms.TextBox txtCity;
		private System.Windows.Forms.TextBox txtCompany;
		private System.Windows.Forms.Label lblCompany;
		private System.Windows.Forms.Label lblAddress;
		private System.Windows.Forms.Label lblAddress2;
		private System.Windows.Forms.Label lblCity;
		private System.Windows.Forms.Label lblState;
		private System.Windows.Forms.Label lblZip;
		private System.Windows.Forms.Label lblPhone;
		private System.Windows.Forms.Label lblFax;
		private System.Windows.Forms.GroupBox grpReq;
		/// <summary>
		/// No items are added to this combo box here, so its list starts out empty and only the
		/// prompt text shows.
		/// </summary>
		private System.Windows.Forms.ComboBox cmbCounty;
		private System.Windows.Forms.TextBox txtEmail;
		private System.Windows.Forms.TextBox txtLast;
		private System.Windows.Forms.TextBox txtFirst;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.Label lblCountry;
		private System.Windows.Forms.Label lblLast;
		private System.Windows.Forms.Label lblFirst;
	
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// InitializeComponent creates all controls and puts each one into its group box.
		/// </summary>
		public frmReg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released here. The controls are disposed by the base
			// Form through its Controls collection.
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
			this.grpOptional = new System.Windows.Forms.GroupBox();
			this.txtAddress = new System.Windows.Forms.TextBox();
			this.txtPhone = new System.Windows.Forms.TextBox();
			this.txtFax = new System.Windows.Forms.TextBox();
			this.txtState = new System.Windows.Forms.TextBox();
			this.txtZip = new System.Windows.Forms.TextBox();
			this.txtAddress2 = new System.Windows.Forms.TextBox();
			this.txtCity = new System.Windows.Forms.TextBox();
			this.txtCompany = new System.Windows.Forms.TextBox();
			this.lblCompany = new System.Windows.Forms.Label();
			this.lblAddress = new System.Windows.Forms.Label();
			this.lblAddress2 = new System.Windows.Forms.Label();
			this.lblCity = new System.Windows.Forms.Label();
			this.lblState = new System.Windows.Forms.Label();
			this.lblZip = new System.Windows.Forms.Label();
			this.lblPhone = new System.Windows.Forms.Label();
			this.lblFax = new System.Windows.Forms.Label();
			this.grpReq = new System.Windows.Forms.GroupBox();
			this.cmbCounty = new System.Windows.Forms.ComboBox();
			this.txtEmail = new System.Windows.Forms.TextBox();
			this.txtLast = new System.Windows.Forms.TextBox();
			this.txtFirst = new System.Windows.Forms.TextBox();
			this.lblEmail = new System.Windows.Forms.Label();
			this.lblCountry = new System.Windows.Forms.Label();
			this.lblLast = new System.Windows.Forms.Label();
			this.lblFirst = new System.Windows.Forms.Label();
			this.grpOptional.SuspendLayout();
			this.grpReq.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpOptional
			// 
			this.grpOptional.Controls.Add(this.txtAddress);
			this.grpOptional.Controls.Add(this.txtPhone);
			this.grpOptional.Controls.Add(this.txtFax);
			this.grpOptional.Controls.Add(this.txtState);
			this.grpOptional.Controls.Add(this.txtZip);
			this.grpOptional.Controls.Add(this.txtAddress2);
			this.grpOptional.Controls.Add(this.txtCity);
			this.grpOptional.Controls.Add(this.txtCompany);
			this.grpOptional.Controls.Add(this.lblCompany);
			this.grpOptional.Controls.Add(this.lblAddress);
			this.grpOptional.Controls.Add(this.lblAddress2);
			this.grpOptional.Controls.Add(this.lblCity);
			this.grpOptional.Controls.Add(this.lblState);
			this.grpOptional.Controls.Add(this.lblZip);
			this.grpOptional.Controls.Add(this.lblPhone);
			this.grpOptional.Controls.Add(this.lblFax);
			this.grpOptional.Location = new System.Drawing.Point(16, 208);
			this.grpOptional.Name = "grpOptional";
			this.grpOptional.Size = new System.Drawing.Size(440, 240);
			this.grpOptional.TabIndex = 25;
			this.grpOptional.TabStop = false;
			this.grpOptional.Text = "Optional Fields:";
			// 
			// txtAddress
			// 
			this.txtAddress.Location = new System.Drawing.Point(104, 64);
			this.txtAddress.Name = "txtAddress";
			this.txtAddress.Size = new System.Drawing.Size(216, 20);
			this.txtAddress.TabIndex = 23;
			this.txtAddress.Text = "Address";
			// 
			// txtPhone
			// 
			this.txtPhone.Location = new System.Drawing.Point(88, 192);
			this.txtPhone.Name = "txtPhone";
			this.txtPhone.Size = new System.Drawing.Size(112, 20);
			this.txtPhone.TabIndex = 28;
			this.txtPhone.Text = "Phone";
			// 
			// txtFax
			// 
			this.txtFax.Location = new System.Drawing.Point(280, 192);
			this.txtFax.Name = "txtFax";
			this.txtFax.Size = new System.Drawing.Size(112, 20);
			this.txtFax.TabIndex = 29;
			this.txtFax.Text = "Fax";
			// 
			// txtState
			// 
			this.txtState.Location = new System.Drawing.Point(136, 160);
			this.txtState.Name = "txtState";
			this.txtState.Size = new System.Drawing.Size(96, 20);
			this.txtState.TabIndex = 26;
			this.txtState.Text = "State";
			// 
			// txtZip
			// 
			this.txtZip.Location = new System.Drawing.Point(280, 160);
			this.txtZip.Name = "txtZip";
			this.txtZip.Size = new System.Drawing.Size(72, 20);
			this.txtZip.TabIndex = 27;
			this.txtZip.Text = "Zip";
			// 
			// txtAddress2
			// 
			this.txtAddress2.Location = new System.Drawing.Point(104, 96);
			this.txtAddress2.Name = "txtAddress2";
			this.txtAddress2.Size = new System.Drawing.Size(216, 20);
			this.txtAddress2.TabIndex = 24;
			this.txtAddress2.Text = "Address2";
			// 
			// txtCity
			// 
			this.txtCity.Location = new System.Drawing.Point(104, 128);
			this.txtCity.Name = "txtCity";
			this.txtCity.Size = new System.Drawing.Size(160, 20);
			this.txtCity.TabIndex = 25;
			this.txtCity.Text = "City";
			// 
			// txtCompany
			// 
			this.txtCompany.Location = new System.Drawing.Point(104, 24);
			this.txtCompany.Name = "txtCompany";
			this.txtCompany.Size = new System.Drawing.Size(280, 20);
			this.txtCompany.TabIndex = 22;
			this.txtCompany.Text = "Company";
			// 
			// lblCompany
			// 
			this.lblCompany.Location = new System.Drawing.Point(40, 24);
			this.lblCompany.Name = "lblCompany";
			this.lblCompany.Size = new System.Drawing.Size(168, 24);
			this.lblCompany.TabIndex = 37;
			this.lblCompany.Text = "Company:";
			// 
			// lblAddress
			// 
			this.lblAddress.Location = new System.Drawing.Point(48, 64);
			this.lblAddress.Name = "lblAddress";
			this.lblAddress.Size = new System.Drawing.Size(168, 24);
			this.lblAddress.TabIndex = 36;
			this.lblAddress.Text = "Address:";
			// 
			// lblAddress2
			// 
			this.lblAddress2.Location = new System.Drawing.Point(24, 96);
			this.lblAddress2.Name = "lblAddress2";
			this.lblAddress2.Size = new System.Drawing.Size(168, 24);
			this.lblAddress2.TabIndex = 35;
			this.lblAddress2.Text = "Address Line 2:";
			// 
			// lblCity
			// 
			this.lblCity.Location = new System.Drawing.Point(72, 128);
			this.lblCity.Name = "lblCity";
			this.lblCity.Size = new System.Drawing.Size(168, 24);
			this.lblCity.TabIndex = 34;
			this.lblCity.Text = "City:";
			// 
			// lblState
			// 
			this.lblState.Location = new System.Drawing.Point(16, 152);
			this.lblState.Name = "lblState";
			this.lblState.Size = new System.Drawing.Size(120, 32);
			this.lblState.TabIndex = 33;
			this.lblState.Text = "State/Province/Region:";
			this.lblState.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblZip
			// 
			this.lblZip.Location = new System.Drawing.Point(256, 160);
			this.lblZip.Name = "lblZip";
			this.lblZip.Size = new System.Drawing.Size(40, 24);
			this.lblZip.TabIndex = 32;
			this.lblZip.Text = "Zip:";
			// 
			// lblPhone
			// 
			this.lblPhone.Location = new System.Drawing.Point(24, 192);
			this.lblPhone.Name = "lblPhone";
			this.lblPhone.Size = new System.Drawing.Size(168, 24);
			this.lblPhone.TabIndex = 31;
			this.lblPhone.Text = "Phone:";
			// 
			// lblFax
			// 
			this.lblFax.Location = new System.Drawing.Point(224, 192);
			this.lblFax.Name = "lblFax";
			this.lblFax.Size = new System.Drawing.Size(168, 24);
			this.lblFax.TabIndex = 30;
			this.lblFax.Text = "Fax:";
			// 
			// grpReq
			// 
			this.grpReq.Controls.Add(this.cmbCounty);
			this.grpReq.Controls.Add(this.txtEmail);
			this.grpReq.Controls.Add(this.txtLast);
			this.grpReq.Controls.Add(this.txtFirst);
			this.grpReq.Controls.Add(this.lblEmail);
			this.grpReq.Controls.Add(this.lblCountry);
			this.grpReq.Controls.Add(this.lblLast);
			this.grpReq.Controls.Add(this.lblFirst);
			this.grpReq.Location = new System.Drawing.Point(16, 56);
			this.grpReq.Name = "grpReq";
			this.grpReq.Size = new System.Drawing.Size(440, 144);
			this.grpReq.TabIndex = 26;
			this.grpReq.TabStop = false;
			this.grpReq.Text = "Required Fields:";
			// 
			// cmbCounty
			// 
			this.cmbCounty.Location = new System.Drawing.Point(72, 92);
			this.cmbCounty.Name = "cmbCounty";
			this.cmbCounty.Size = new System.Drawing.Size(272, 21);
			this.cmbCounty.TabIndex = 32;
			this.cmbCounty.Text = "---Choose Country---";
			// 
			// txtEmail
			// 
			this.txtEmail.Location = new System.Drawing.Point(56, 60);
			this.txtEmail.Name = "txtEmail";
			this.txtEmail.Size = new System.Drawing.Size(232, 20);
			this.txtEmail.TabIndex = 27;
			this.txtEmail.Text = "Email";
			// 
			// txtLast
			// 
			this.txtLast.Location = new System.Drawing.Point(288, 28);
			this.txtLast.Name = "txtLast";
			this.txtLast.Size = new System.Drawing.Size(144, 20);
			this.txtLast.TabIndex = 26;
			this.txtLast.Text = "Last";
			// 
			// txtFirst
			// 
			this.txtFirst.Location = new System.Drawing.Point(80, 28);
			this.txtFirst.Name = "txtFirst";
			this.txtFirst.Size = new System.Drawing.Size(136, 20);
			this.txtFirst.TabIndex = 25;
			this.txtFirst.Text = "First";
			// 
			// lblEmail
			// 
			this.lblEmail.Location = new System.Drawing.Point(16, 60);
			this.lblEmail.Name = "lblEmail";
			this.lblEmail.Size = new System.Drawing.Size(168, 24);
			this.lblEmail.TabIndex = 31;
			this.lblEmail.Text = "Email:";
			// 
			// lblCountry
			// 
			this.lblCountry.Location = new System.Drawing.Point(16, 92);
			this.lblCountry.Name = "lblCountry";
			this.lblCountry.Size = new System.Drawing.Size(168, 24);
			this.lblCountry.TabIndex = 30;
			this.lblCountry.Text = "Country:";
			// 
			// lblLast
			// 
			this.lblLast.Location = new System.Drawing.Point(224, 28);
			this.lblLast.Name = "lblLast";
			this.lblLast.Size = new System.Drawing.Size(168, 24);
			this.lblLast.TabIndex = 29;
			this.lblLast.Text = "Last Name:";
			// 
			// lblFirst
			// 
			this.lblFirst.Location = new System.Drawing.Point(16, 28);
			this.lblFirst.Name = "lblFirst";
			this.lblFirst.Size = new System.Drawing.Size(168, 16);
			this.lblFirst.TabIndex = 28;
			this.lblFirst.Text = "First Name:";
			// 
			// frmReg
			// 
			this.AutoScaleBaseSize = System.Drawing.Size.Empty;
			this.ClientSize = new System.Drawing.Size(472, 509);
			this.Controls.Add(this.grpReq);
			this.Controls.Add(this.grpOptional);
			this.Name = "frmReg";
			this.Text = "Register with VelteNor";
			this.grpOptional.ResumeLayout(false);
			this.grpReq.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
