namespace LorvoVik
{
	partial class ProductBuildsDialog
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProductBuildsDialog));
			this.fgUrls = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.cmsGrid = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.ctsmiDownload = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.ctsmiCopyUrl = new System.Windows.Forms.ToolStripMenuItem();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblCaption = new System.Windows.Forms.Label();
			this.lblStatus = new System.Windows.Forms.Label();
			this.btnChooseFolder = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.fgUrls)).BeginInit();
			this.cmsGrid.SuspendLayout();
			this.SuspendLayout();
			// 
			// fgUrls
			// 
			this.fgUrls.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.fgUrls.AllowEditing = false;
			this.fgUrls.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.fgUrls.AutoClipboard = true;
			this.fgUrls.AutoGenerateColumns = false;
			this.fgUrls.ColumnInfo = resources.GetString("fgUrls.ColumnInfo");
			this.fgUrls.ContextMenuStrip = this.cmsGrid;
			this.fgUrls.ExtendLastCol = true;
			this.fgUrls.KeyActionEnter = C1.Win.C1FlexGrid.KeyActionEnum.None;
			this.fgUrls.Location = new System.Drawing.Point(12, 73);
			this.fgUrls.Name = "fgUrls";
			this.fgUrls.Rows.Count = 1;
			this.fgUrls.Rows.DefaultSize = 20;
			this.fgUrls.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.ListBox;
			this.fgUrls.ShowCursor = true;
			this.fgUrls.Size = new System.Drawing.Size(731, 250);
			this.fgUrls.StyleInfo = resources.GetString("fgUrls.StyleInfo");
			this.fgUrls.TabIndex = 1;
			this.fgUrls.VisualStyle = C1.Win.C1FlexGrid.VisualStyle.Office2010Silver;
			// 
			// cmsGrid
			// 
			this.cmsGrid.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctsmiDownload,
            this.toolStripSeparator1,
            this.ctsmiCopyUrl});
			this.cmsGrid.Name = "cmsGrid";
			this.cmsGrid.Size = new System.Drawing.Size(138, 54);
			this.cmsGrid.Opening += new System.ComponentModel.CancelEventHandler(this.cmsGrid_Opening);
			// 
			// ctsmiDownload
			// 
			this.ctsmiDownload.Name = "ctsmiDownload";
			this.ctsmiDownload.Size = new System.Drawing.Size(137, 22);
			this.ctsmiDownload.Text = "&Download...";
			this.ctsmiDownload.Click += new System.EventHandler(this.ctsmiDownload_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(134, 6);
			// 
			// ctsmiCopyUrl
			// 
			this.ctsmiCopyUrl.Name = "ctsmiCopyUrl";
			this.ctsmiCopyUrl.Size = new System.Drawing.Size(137, 22);
			this.ctsmiCopyUrl.Text = "&Copy URL";
			this.ctsmiCopyUrl.Click += new System.EventHandler(this.ctsmiCopyUrl_Click);
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(375, 336);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(87, 27);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = "&OK";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(656, 336);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(87, 27);
			this.btnCancel.TabIndex = 6;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// lblCaption
			// 
			this.lblCaption.AutoSize = true;
			this.lblCaption.Location = new System.Drawing.Point(14, 10);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(539, 60);
			this.lblCaption.TabIndex = 0;
			this.lblCaption.Text = resources.GetString("lblCaption.Text");
			// 
			// lblStatus
			// 
			this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new System.Drawing.Point(14, 342);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(41, 15);
			this.lblStatus.TabIndex = 3;
			this.lblStatus.Text = "label2";
			// 
			// btnChooseFolder
			// 
			this.btnChooseFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnChooseFolder.AutoSize = true;
			this.btnChooseFolder.Location = new System.Drawing.Point(468, 336);
			this.btnChooseFolder.Name = "btnChooseFolder";
			this.btnChooseFolder.Size = new System.Drawing.Size(182, 27);
			this.btnChooseFolder.TabIndex = 5;
			this.btnChooseFolder.Text = "Choose &Folder and Download";
			this.btnChooseFolder.UseVisualStyleBackColor = true;
			this.btnChooseFolder.Click += new System.EventHandler(this.btnChooseFolder_Click);
			// 
			// ProductBuildsDialog
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(755, 375);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.btnChooseFolder);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.fgUrls);
			this.Controls.Add(this.btnOk);
			this.Font = new System.Drawing.Font("Arial", 9F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(686, 280);
			this.Name = "ProductBuildsDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Download Product ZIP";
			((System.ComponentModel.ISupportInitialize)(this.fgUrls)).EndInit();
			this.cmsGrid.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private C1.Win.C1FlexGrid.C1FlexGrid fgUrls;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Label lblCaption;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ContextMenuStrip cmsGrid;
		private System.Windows.Forms.ToolStripMenuItem ctsmiCopyUrl;
		private System.Windows.Forms.ToolStripMenuItem ctsmiDownload;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.Button btnChooseFolder;
	}
}
