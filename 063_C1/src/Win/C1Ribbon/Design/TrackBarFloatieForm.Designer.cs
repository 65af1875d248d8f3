using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using C1.Win;

namespace C1.Win.C1Ribbon.Design
{
	partial class TrackBarFloatieForm
	{
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.widthUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblWidth = new System.Windows.Forms.Label();
            this.intervalUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblButtonPressInterval = new System.Windows.Forms.Label();
            this.delayUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblButtonPressDelay = new System.Windows.Forms.Label();
            this.tickUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblTickFrequency = new System.Windows.Forms.Label();
            this.stepUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblStepFrequency = new System.Windows.Forms.Label();
            this.valueUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblValue = new System.Windows.Forms.Label();
            this.maximumUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblMaximum = new System.Windows.Forms.Label();
            this.minimumUpDown = new System.Windows.Forms.NumericUpDown();
            this.lblMinimum = new System.Windows.Forms.Label();
            this.chkEnabled = new System.Windows.Forms.CheckBox();
            this.captionPanel.SuspendLayout();
            this.contentPanel.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.widthUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.intervalUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.delayUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tickUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.valueUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maximumUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.minimumUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.captionPanel.Size = new System.Drawing.Size(346, 19);
            // 
            // panel2
            // 
            this.contentPanel.Controls.Add(this.groupBox1);
            this.contentPanel.Size = new System.Drawing.Size(346, 191);
            this.contentPanel.TabIndex = 0;
            this.contentPanel.Controls.SetChildIndex(this.resetLink, 0);
            this.contentPanel.Controls.SetChildIndex(this.groupBox1, 0);
            this.resetLink.Visible = false;
            // 
            // lblMiscellaneous
            // 
            this.captionLabel.Size = new System.Drawing.Size(328, 15);
            this.captionLabel.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.widthUpDown);
            this.groupBox1.Controls.Add(this.lblWidth);
            this.groupBox1.Controls.Add(this.intervalUpDown);
            this.groupBox1.Controls.Add(this.lblButtonPressInterval);
            this.groupBox1.Controls.Add(this.delayUpDown);
            this.groupBox1.Controls.Add(this.lblButtonPressDelay);
            this.groupBox1.Controls.Add(this.tickUpDown);
            this.groupBox1.Controls.Add(this.lblTickFrequency);
            this.groupBox1.Controls.Add(this.stepUpDown);
            this.groupBox1.Controls.Add(this.lblStepFrequency);
            this.groupBox1.Controls.Add(this.valueUpDown);
            this.groupBox1.Controls.Add(this.lblValue);
            this.groupBox1.Controls.Add(this.maximumUpDown);
            this.groupBox1.Controls.Add(this.lblMaximum);
            this.groupBox1.Controls.Add(this.minimumUpDown);
            this.groupBox1.Controls.Add(this.lblMinimum);
            this.groupBox1.Controls.Add(this.chkEnabled);
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.groupBox1.Location = new System.Drawing.Point(12, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(321, 174);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // widthUpDown
            // 
            this.widthUpDown.Location = new System.Drawing.Point(227, 84);
            this.widthUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.widthUpDown.Name = "widthUpDown";
            this.widthUpDown.Size = new System.Drawing.Size(80, 21);
            this.widthUpDown.TabIndex = 11;
            this.widthUpDown.ValueChanged += new System.EventHandler(this._upDown_ValueChanged);
            this.widthUpDown.Validated += new System.EventHandler(this._upDown_Validated);
            this.widthUpDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.UpDown_KeyPress);
            // 
            // lblWidth
            // 
            this.lblWidth.AutoSize = true;
            this.lblWidth.Location = new System.Drawing.Point(224, 68);
            this.lblWidth.Name = "label8";
            this.lblWidth.Size = new System.Drawing.Size(39, 13);
            this.lblWidth.TabIndex = 10;
            this.lblWidth.Text = "Width:";
            // 
            // intervalUpDown
            // 
            this.intervalUpDown.Location = new System.Drawing.Point(119, 139);
            this.intervalUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.intervalUpDown.Name = "intervalUpDown";
            this.intervalUpDown.Size = new System.Drawing.Size(80, 21);
            this.intervalUpDown.TabIndex = 15;
            this.intervalUpDown.ValueChanged += new System.EventHandler(this._upDown_ValueChanged);
            this.intervalUpDown.Validated += new System.EventHandler(this._upDown_Validated);
            this.intervalUpDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.UpDown_KeyPress);
            // 
            // lblButtonPressInterval
            // 
            this.lblButtonPressInterval.AutoSize = true;
            this.lblButtonPressInterval.Location = new System.Drawing.Point(116, 123);
            this.lblButtonPressInterval.Name = "label7";
            this.lblButtonPressInterval.Size = new System.Drawing.Size(107, 13);
            this.lblButtonPressInterval.TabIndex = 14;
            this.lblButtonPressInterval.Text = "ButtonPressInterval:";
            // 
            // delayUpDown
            // 
            this.delayUpDown.Location = new System.Drawing.Point(11, 139);
            this.delayUpDown.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.delayUpDown.Name = "delayUpDown";
            this.delayUpDown.Size = new System.Drawing.Size(80, 21);
            this.delayUpDown.TabIndex = 13;
            this.delayUpDown.ValueChanged += new System.EventHandler(this._upDown_ValueChanged);
            this.delayUpDown.Validated += new System.EventHandler(this._upDown_Validated);
            this.delayUpDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.UpDown_KeyPress);
            // 
            // lblButtonPressDelay
            // 
            this.lblButtonPressDelay.AutoSize = true;
            this.lblButtonPressDelay.Location = new System.Drawing.Point(8, 123);
            this.lblButtonPressDelay.Name = "label6";
            this.lblButtonPressDelay.Size = new System.Drawing.Size(96, 13);
            this.lblButtonPressDelay.TabIndex = 12;
            this.lblButtonPressDelay.Text = "ButtonPressDelay:";
            // 
            // tickUpDown
            // 
            this.tickUpDown.Location = new System.Drawing.Point(119, 84);
            this.tickUpDown.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.tickUpDown.Minimum = new decimal(new int[] {
            1000000000,
            0,
            0,
            -2147483648});
            this.tickUpDown.Name = "tickUpDown";
            this.tickUpDown.Size = new System.Drawing.Size(80, 21);
            this.tickUpDown.TabIndex = 9;
            this.tickUpDown.ValueChanged += new System.EventHandler(this._upDown_ValueChanged);
            this.tickUpDown.Validated += new System.EventHandler(this._upDown_Validated);
            this.tickUpDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.UpDown_KeyPress);
            // 
            // lblTickFrequency
            // 
            this.lblTickFrequency.AutoSize = true;
            this.lblTickFrequency.Location = new System.Drawing.Point(116, 68);
            this.lblTickFrequency.Name = "label5";
            this.lblTickFrequency.Size = new System.Drawing.Size(80, 13);
            this.lblTickFrequency.TabIndex = 8;
            this.lblTickFrequency.Text = "TickFrequency:";
            // 
            // stepUpDown
            // 
            this.stepUpDown.Location = new System.Drawing.Point(11, 84);
            this.stepUpDown.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.stepUpDown.Minimum = new decimal(new int[] {
            1000000000,
            0,
            0,
            -2147483648});
            this.stepUpDown.Name = "stepUpDown";
            this.stepUpDown.Size = new System.Drawing.Size(80, 21);
            this.stepUpDown.TabIndex = 7;
            this.stepUpDown.ValueChanged += new System.EventHandler(this._upDown_ValueChanged);
            this.stepUpDown.Validated += new System.EventHandler(this._upDown_Validated);
            this.stepUpDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.UpDown_KeyPress);
            // 
            // lblStepFrequency
            // 
            this.lblStepFrequency.AutoSize = true;
            this.lblStepFrequency.Location = new System.Drawing.Point(8, 68);
            this.lblStepFrequency.Name = "label4";
            this.lblStepFrequency.Size = new System.Drawing.Size(84, 13);
            this.lblStepFrequency.TabIndex = 6;
            this.lblStepFrequency.Text = "StepFrequency:";
            // 
            // valueUpDown
            // 
            this.valueUpDown.Location = new System.Drawing.Point(227, 29);
            this.valueUpDown.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.valueUpDown.Minimum = new decimal(new int[] {
            1000000000,
            0,
            0,
            -2147483648});
            this.valueUpDown.Name = "valueUpDown";
            this.valueUpDown.Size = new System.Drawing.Size(80, 21);
            this.valueUpDown.TabIndex = 5;
            this.valueUpDown.ValueChanged += new System.EventHandler(this._upDown_ValueChanged);
            this.valueUpDown.Validated += new System.EventHandler(this._upDown_Validated);
            this.valueUpDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.UpDown_KeyPress);
            // 
            // lblValue
            // 
            this.lblValue.AutoSize = true;
            this.lblValue.Location = new System.Drawing.Point(224, 13);
            this.lblValue.Name = "label3";
            this.lblValue.Size = new System.Drawing.Size(37, 13);
            this.lblValue.TabIndex = 4;
            this.lblValue.Text = "Value:";
            // 
            // maximumUpDown
            // 
            this.maximumUpDown.Location = new System.Drawing.Point(119, 29);
            this.maximumUpDown.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.maximumUpDown.Minimum = new decimal(new int[] {
            1000000000,
            0,
            0,
            -2147483648});
            this.maximumUpDown.Name = "maximumUpDown";
            this.maximumUpDown.Size = new System.Drawing.Size(80, 21);
            this.maximumUpDown.TabIndex = 3;
            this.maximumUpDown.ValueChanged += new System.EventHandler(this._upDown_ValueChanged);
            this.maximumUpDown.Validated += new System.EventHandler(this._upDown_Validated);
            this.maximumUpDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.UpDown_KeyPress);
            // 
            // lblMaximum
            // 
            this.lblMaximum.AutoSize = true;
            this.lblMaximum.Location = new System.Drawing.Point(116, 13);
            this.lblMaximum.Name = "label2";
            this.lblMaximum.Size = new System.Drawing.Size(55, 13);
            this.lblMaximum.TabIndex = 2;
            this.lblMaximum.Text = "Maximum:";
            // 
            // minimumUpDown
            // 
            this.minimumUpDown.Location = new System.Drawing.Point(11, 29);
            this.minimumUpDown.Maximum = new decimal(new int[] {
            1000000000,
            0,
            0,
            0});
            this.minimumUpDown.Minimum = new decimal(new int[] {
            1000000000,
            0,
            0,
            -2147483648});
            this.minimumUpDown.Name = "minimumUpDown";
            this.minimumUpDown.Size = new System.Drawing.Size(80, 21);
            this.minimumUpDown.TabIndex = 1;
            this.minimumUpDown.ValueChanged += new System.EventHandler(this._upDown_ValueChanged);
            this.minimumUpDown.Validated += new System.EventHandler(this._upDown_Validated);
            this.minimumUpDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.UpDown_KeyPress);
            // 
            // lblMinimum
            // 
            this.lblMinimum.AutoSize = true;
            this.lblMinimum.Location = new System.Drawing.Point(8, 13);
            this.lblMinimum.Name = "label1";
            this.lblMinimum.Size = new System.Drawing.Size(51, 13);
            this.lblMinimum.TabIndex = 0;
            this.lblMinimum.Text = "Minimum:";
            // 
            // chkEnabled
            // 
            this.chkEnabled.AutoSize = true;
            this.chkEnabled.Location = new System.Drawing.Point(237, 143);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Size = new System.Drawing.Size(64, 17);
            this.chkEnabled.TabIndex = 16;
            this.chkEnabled.Text = "Enabled";
            this.chkEnabled.UseVisualStyleBackColor = true;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
            // 
            // TrackBarFloatieForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(346, 210);
            this.Name = "TrackBarFloatieForm";
            this.captionPanel.ResumeLayout(false);
            this.contentPanel.ResumeLayout(false);
            this.contentPanel.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.widthUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.intervalUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.delayUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tickUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stepUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.valueUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maximumUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.minimumUpDown)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

		System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkEnabled;
		private System.Windows.Forms.Label lblMinimum;
		private System.Windows.Forms.NumericUpDown minimumUpDown;
        private System.Windows.Forms.Label lblValue;
        private System.Windows.Forms.NumericUpDown valueUpDown;
		private System.Windows.Forms.NumericUpDown maximumUpDown;
		private System.Windows.Forms.Label lblMaximum;
		private System.Windows.Forms.Label lblStepFrequency;
		private System.Windows.Forms.NumericUpDown stepUpDown;
		private System.Windows.Forms.Label lblTickFrequency;
		private System.Windows.Forms.NumericUpDown tickUpDown;
		private System.Windows.Forms.Label lblWidth;
		private System.Windows.Forms.NumericUpDown widthUpDown;
		private System.Windows.Forms.Label lblButtonPressInterval;
		private System.Windows.Forms.NumericUpDown intervalUpDown;
		private System.Windows.Forms.Label lblButtonPressDelay;
		private System.Windows.Forms.NumericUpDown delayUpDown;
	}
}
