namespace C1ProjectUpdater
{
    partial class Form1
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.label2 = new System.Windows.Forms.Label();
            this._btnClose = new System.Windows.Forms.Button();
            this._btnRegisterTool = new System.Windows.Forms.LinkLabel();
            this._btnUpdate = new System.Windows.Forms.Button();
            this._lblSolution = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(10, 7);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(487, 197);
            this.label2.TabIndex = 4;
            this.label2.Text = resources.GetString("label2.Text");
            // 
            // _btnClose
            // 
            this._btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnClose.Location = new System.Drawing.Point(397, 259);
            this._btnClose.Margin = new System.Windows.Forms.Padding(2);
            this._btnClose.Name = "_btnClose";
            this._btnClose.Size = new System.Drawing.Size(100, 26);
            this._btnClose.TabIndex = 0;
            this._btnClose.Text = "Close";
            this._btnClose.UseVisualStyleBackColor = true;
            this._btnClose.Click += new System.EventHandler(this._btnClose_Click);
            // 
            // _btnRegisterTool
            // 
            this._btnRegisterTool.AutoSize = true;
            this._btnRegisterTool.Location = new System.Drawing.Point(10, 265);
            this._btnRegisterTool.Name = "_btnRegisterTool";
            this._btnRegisterTool.Size = new System.Drawing.Size(256, 15);
            this._btnRegisterTool.TabIndex = 6;
            this._btnRegisterTool.TabStop = true;
            this._btnRegisterTool.Text = "Add this tool to the Visual Studio \"Tools\" menu";
            this._btnRegisterTool.Visible = false;
            this._btnRegisterTool.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this._btnRegisterTool_LinkClicked);
            // 
            // _btnUpdate
            // 
            this._btnUpdate.Enabled = false;
            this._btnUpdate.Location = new System.Drawing.Point(293, 259);
            this._btnUpdate.Margin = new System.Windows.Forms.Padding(2);
            this._btnUpdate.Name = "_btnUpdate";
            this._btnUpdate.Size = new System.Drawing.Size(100, 26);
            this._btnUpdate.TabIndex = 8;
            this._btnUpdate.Text = "Update";
            this._btnUpdate.UseVisualStyleBackColor = true;
            this._btnUpdate.Click += new System.EventHandler(this._btnUpdate_Click);
            // 
            // _lblSolution
            // 
            this._lblSolution.Location = new System.Drawing.Point(173, 217);
            this._lblSolution.Name = "_lblSolution";
            this._lblSolution.ReadOnly = true;
            this._lblSolution.Size = new System.Drawing.Size(290, 23);
            this._lblSolution.TabIndex = 9;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(467, 216);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(30, 23);
            this.button1.TabIndex = 10;
            this.button1.Text = "...";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this._btnSelect_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 220);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(151, 15);
            this.label1.TabIndex = 11;
            this.label1.Text = "Solution/Project to Update:";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this._btnClose;
            this.ClientSize = new System.Drawing.Size(509, 296);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this._lblSolution);
            this.Controls.Add(this._btnUpdate);
            this.Controls.Add(this._btnRegisterTool);
            this.Controls.Add(this.label2);
            this.Controls.Add(this._btnClose);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "VelteNor Project Updater";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button _btnClose;
        private System.Windows.Forms.LinkLabel _btnRegisterTool;
        private System.Windows.Forms.Button _btnUpdate;
        private System.Windows.Forms.TextBox _lblSolution;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;


    }
}
