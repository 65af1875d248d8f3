/*
 * Edits a RibbonQat's BelowRibbon and Enabled values through two check boxes. LoadValues copies
 * the current values in, and each check box's CheckedChanged handler writes its new state back at
 * once through a property descriptor obtained from host.
 */
using System;
using System.ComponentModel;

using C1.Util.Localization;
using C1.Win.C1Ribbon;

namespace C1.Win.C1Ribbon.Design
{
	internal class QatFloatieForm : EditCommand
	{
		private RibbonQat _qat;
		/// <summary>
		/// True only while LoadValues fills the check boxes, so the CheckedChanged handlers that
		/// fire then do not write the loaded values back.
		/// </summary>
		private bool _updatingProperties;
       
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkEnabled;
		private System.Windows.Forms.CheckBox chkShowBelowRibbon;

		public QatFloatieForm()
		{
			InitializeComponent();
			captionLabel.Text = LocalizedStrings.GetString("Miscellaneous");
			this.groupBox1.Text = LocalizedStrings.GetString("Properties");
			this.chkShowBelowRibbon.Text = LocalizedStrings.GetString("Show Below The Ribbon");
		}

		/// <summary>
		/// Chaining to this() builds and localizes the controls before the edited object is stored.
		/// </summary>
		public QatFloatieForm(RibbonQat qat) : this()
		{
			_qat = qat;			
		}

		protected override void LoadValues()
		{
			_updatingProperties = true;
			this.chkShowBelowRibbon.Checked = _qat.BelowRibbon;
			this.chkEnabled.Checked = _qat.Enabled;
			_updatingProperties = false;
		}

		private void chkShowBelowRibbon_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!_updatingProperties)
			{
				// An InvalidOperationException from the write goes to the design host's
				// ReportError; the check box keeps its new state either way.
				PropertyDescriptor pd = host.GetProperty(_qat, "BelowRibbon");
				try
				{
					pd.SetValue(_qat, this.chkShowBelowRibbon.Checked);
				}
				catch (System.InvalidOperationException ex)
				{
					host.GetDesignHost().ReportError(ex);
				}
			}
		}

		private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!_updatingProperties)
			{
				PropertyDescriptor pd = host.GetProperty(_qat, "Enabled");
				try
				{
					pd.SetValue(_qat, this.chkEnabled.Checked);
				}
				catch (System.InvalidOperationException ex)
				{
					host.GetDesignHost().ReportError(ex);
				}
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing )
		{
			// Contained components are released only on an explicit Dispose, not when called from
			// the finalizer.
			if( disposing )
			{
				if(components != null)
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
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.chkShowBelowRibbon = new System.Windows.Forms.CheckBox();
			this.chkEnabled = new System.Windows.Forms.CheckBox();
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbCaption
			// 
			this.captionPanel.Size = new System.Drawing.Size(204, 19);
			// 
			// gbDropDown
			// 
			this.contentPanel.Controls.Add(this.groupBox1);
			this.contentPanel.Size = new System.Drawing.Size(204, 103);
			this.contentPanel.Controls.SetChildIndex(this.resetLink, 0);
			this.contentPanel.Controls.SetChildIndex(this.groupBox1, 0);
			// 
			// miscFloatieForm
			// 
			this.resetLink.Visible = false;
			// 
			// gbCaptionText
			// 
			this.captionLabel.Size = new System.Drawing.Size(186, 15);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.chkShowBelowRibbon);
			this.groupBox1.Controls.Add(this.chkEnabled);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(12, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(178, 85);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// chkShowBelowRibbon
			// 
			this.chkShowBelowRibbon.AutoSize = true;
			this.chkShowBelowRibbon.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkShowBelowRibbon.Location = new System.Drawing.Point(20, 24);
			this.chkShowBelowRibbon.Name = "chkShowBelowRibbon";
			this.chkShowBelowRibbon.Size = new System.Drawing.Size(146, 18);
			this.chkShowBelowRibbon.TabIndex = 0;
			this.chkShowBelowRibbon.UseVisualStyleBackColor = true;
			this.chkShowBelowRibbon.CheckedChanged += new EventHandler(chkShowBelowRibbon_CheckedChanged);
			// 
			// chkEnabled
			// 
			this.chkEnabled.AutoSize = true;
			this.chkEnabled.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkEnabled.Location = new System.Drawing.Point(20, 49);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Size = new System.Drawing.Size(70, 18);
			this.chkEnabled.TabIndex = 1;
			this.chkEnabled.Text = "Enabled";
			this.chkEnabled.UseVisualStyleBackColor = true;
			this.chkEnabled.CheckedChanged += new EventHandler(chkEnabled_CheckedChanged);
			//
			// AutoScaleMode
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			// 
			// QatFloatieForm
			// 
			this.ClientSize = new System.Drawing.Size(204, 122);
			this.Name = "QatFloatieForm";
			this.captionPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
