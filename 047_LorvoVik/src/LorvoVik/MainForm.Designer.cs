namespace LorvoVik
{
    partial class MainForm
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
            if( disposing && ( components != null ) )
            {
                components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.cmsMain = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ctsmiCheckSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.ctsmiUpdateSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.ctsmiUpdateToLicensed = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.ctsmiViewReadme = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ctsmiDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.ctsmiDownloadLatest = new System.Windows.Forms.ToolStripMenuItem();
            this.ctsmiDownloadLicensed = new System.Windows.Forms.ToolStripMenuItem();
            this.ctsmiMoreBuilds = new System.Windows.Forms.ToolStripMenuItem();
            this.msMain = new System.Windows.Forms.MenuStrip();
            this.tsmiFile = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiExit = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiActions = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCheckSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiUpdateSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiUpdateToLicensed = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiCheckAll = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiUpdateAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiViewReadme = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDownloadLatest = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiDownloadLicensed = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOnlineHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiViewMyReadme = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.tscbFilter = new System.Windows.Forms.ToolStripComboBox();
            this.tstbTextFind = new System.Windows.Forms.ToolStripTextBox();
            this.ssMain = new System.Windows.Forms.StatusStrip();
            this.tsslMain = new System.Windows.Forms.ToolStripStatusLabel();
            this.tspbMain = new System.Windows.Forms.ToolStripProgressBar();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.fgMain = new C1.Win.C1FlexGrid.C1FlexGrid();
            this.updateLogCtl = new LorvoVik.UpdateLogCtl();
            this.tsLog = new System.Windows.Forms.ToolStrip();
            this.tsbHideShowLog = new System.Windows.Forms.ToolStripButton();
            this.tslLogTitle = new System.Windows.Forms.ToolStripLabel();
            this.ttMain = new System.Windows.Forms.ToolTip(this.components);
            this.cmsMain.SuspendLayout();
            this.msMain.SuspendLayout();
            this.ssMain.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.fgMain)).BeginInit();
            this.tsLog.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmsMain
            // 
            this.cmsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctsmiCheckSelected,
            this.ctsmiUpdateSelected,
            this.ctsmiUpdateToLicensed,
            this.toolStripSeparator6,
            this.ctsmiViewReadme,
            this.toolStripSeparator3,
            this.ctsmiDownload});
            this.cmsMain.Name = "cmsMain";
            this.cmsMain.Size = new System.Drawing.Size(218, 126);
            this.cmsMain.Opening += new System.ComponentModel.CancelEventHandler(this.cmsMain_Opening);
            // 
            // ctsmiCheckSelected
            // 
            this.ctsmiCheckSelected.Name = "ctsmiCheckSelected";
            this.ctsmiCheckSelected.Size = new System.Drawing.Size(217, 22);
            this.ctsmiCheckSelected.Text = "Check Selected";
            this.ctsmiCheckSelected.Click += new System.EventHandler(this.tsmiCheckSelected_Click);
            // 
            // ctsmiUpdateSelected
            // 
            this.ctsmiUpdateSelected.Name = "ctsmiUpdateSelected";
            this.ctsmiUpdateSelected.Size = new System.Drawing.Size(217, 22);
            this.ctsmiUpdateSelected.Text = "Update Selected";
            this.ctsmiUpdateSelected.Click += new System.EventHandler(this.tsmiUpdateSelected_Click);
            // 
            // ctsmiUpdateToLicensed
            // 
            this.ctsmiUpdateToLicensed.Name = "ctsmiUpdateToLicensed";
            this.ctsmiUpdateToLicensed.Size = new System.Drawing.Size(217, 22);
            this.ctsmiUpdateToLicensed.Text = "Update to Licensed Version";
            this.ctsmiUpdateToLicensed.Click += new System.EventHandler(this.ctsmiUpdateToLicensed_Click);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(214, 6);
            // 
            // ctsmiViewReadme
            // 
            this.ctsmiViewReadme.Name = "ctsmiViewReadme";
            this.ctsmiViewReadme.Size = new System.Drawing.Size(217, 22);
            this.ctsmiViewReadme.Text = "View &Readme...";
            this.ctsmiViewReadme.Click += new System.EventHandler(this.ctsmiViewReadme_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(214, 6);
            // 
            // ctsmiDownload
            // 
            this.ctsmiDownload.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ctsmiDownloadLatest,
            this.ctsmiDownloadLicensed,
            this.ctsmiMoreBuilds});
            this.ctsmiDownload.Name = "ctsmiDownload";
            this.ctsmiDownload.Size = new System.Drawing.Size(217, 22);
            this.ctsmiDownload.Text = "Download Product Archive";
            // 
            // ctsmiDownloadLatest
            // 
            this.ctsmiDownloadLatest.Name = "ctsmiDownloadLatest";
            this.ctsmiDownloadLatest.Size = new System.Drawing.Size(156, 22);
            this.ctsmiDownloadLatest.Text = "Latest Available";
            this.ctsmiDownloadLatest.Click += new System.EventHandler(this.ctsmiDownloadLatest_Click);
            // 
            // ctsmiDownloadLicensed
            // 
            this.ctsmiDownloadLicensed.Name = "ctsmiDownloadLicensed";
            this.ctsmiDownloadLicensed.Size = new System.Drawing.Size(156, 22);
            this.ctsmiDownloadLicensed.Text = "Latest Licensed";
            this.ctsmiDownloadLicensed.Click += new System.EventHandler(this.ctsmiDownloadLicensed_Click);
            // 
            // ctsmiMoreBuilds
            // 
            this.ctsmiMoreBuilds.Name = "ctsmiMoreBuilds";
            this.ctsmiMoreBuilds.Size = new System.Drawing.Size(156, 22);
            this.ctsmiMoreBuilds.Text = "&More Builds...";
            this.ctsmiMoreBuilds.Click += new System.EventHandler(this.ctsmiMoreBuilds_Click);
            // 
            // msMain
            // 
            this.msMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiFile,
            this.tsmiEdit,
            this.tsmiActions,
            this.tsmiHelp,
            this.tscbFilter,
            this.tstbTextFind});
            this.msMain.Location = new System.Drawing.Point(0, 0);
            this.msMain.Name = "msMain";
            this.msMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.msMain.ShowItemToolTips = true;
            this.msMain.Size = new System.Drawing.Size(955, 27);
            this.msMain.TabIndex = 3;
            this.msMain.Text = "menuStrip1";
            // 
            // tsmiFile
            // 
            this.tsmiFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOptions,
            this.toolStripSeparator1,
            this.tsmiExit});
            this.tsmiFile.Name = "tsmiFile";
            this.tsmiFile.Size = new System.Drawing.Size(37, 23);
            this.tsmiFile.Text = "&File";
            // 
            // tsmiOptions
            // 
            this.tsmiOptions.Name = "tsmiOptions";
            this.tsmiOptions.Size = new System.Drawing.Size(125, 22);
            this.tsmiOptions.Text = "&Options...";
            this.tsmiOptions.Click += new System.EventHandler(this.tsmiOptions_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(122, 6);
            // 
            // tsmiExit
            // 
            this.tsmiExit.Name = "tsmiExit";
            this.tsmiExit.Size = new System.Drawing.Size(125, 22);
            this.tsmiExit.Text = "E&xit";
            this.tsmiExit.Click += new System.EventHandler(this.tsmiExit_Click);
            // 
            // tsmiEdit
            // 
            this.tsmiEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiCopy,
            this.toolStripSeparator5,
            this.tsmiSelectAll});
            this.tsmiEdit.Name = "tsmiEdit";
            this.tsmiEdit.Size = new System.Drawing.Size(39, 23);
            this.tsmiEdit.Text = "&Edit";
            this.tsmiEdit.DropDownOpening += new System.EventHandler(this.tsmiEdit_DropDownOpening);
            // 
            // tsmiCopy
            // 
            this.tsmiCopy.Name = "tsmiCopy";
            this.tsmiCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.tsmiCopy.Size = new System.Drawing.Size(164, 22);
            this.tsmiCopy.Text = "&Copy";
            this.tsmiCopy.Click += new System.EventHandler(this.tsmiCopy_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(161, 6);
            // 
            // tsmiSelectAll
            // 
            this.tsmiSelectAll.Name = "tsmiSelectAll";
            this.tsmiSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.tsmiSelectAll.Size = new System.Drawing.Size(164, 22);
            this.tsmiSelectAll.Text = "Select &All";
            this.tsmiSelectAll.Click += new System.EventHandler(this.tsmiSelectAll_Click);
            // 
            // tsmiActions
            // 
            this.tsmiActions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiCheckSelected,
            this.tsmiUpdateSelected,
            this.tsmiUpdateToLicensed,
            this.toolStripSeparator2,
            this.tsmiCheckAll,
            this.tsmiUpdateAll,
            this.toolStripSeparator4,
            this.tsmiViewReadme,
            this.toolStripSeparator7,
            this.tsmiDownload});
            this.tsmiActions.Name = "tsmiActions";
            this.tsmiActions.Size = new System.Drawing.Size(59, 23);
            this.tsmiActions.Text = "&Actions";
            this.tsmiActions.DropDownOpening += new System.EventHandler(this.tsmiActions_DropDownOpening);
            // 
            // tsmiCheckSelected
            // 
            this.tsmiCheckSelected.Name = "tsmiCheckSelected";
            this.tsmiCheckSelected.Size = new System.Drawing.Size(179, 22);
            this.tsmiCheckSelected.Text = "Check Selected";
            this.tsmiCheckSelected.Click += new System.EventHandler(this.tsmiCheckSelected_Click);
            // 
            // tsmiUpdateSelected
            // 
            this.tsmiUpdateSelected.Name = "tsmiUpdateSelected";
            this.tsmiUpdateSelected.Size = new System.Drawing.Size(179, 22);
            this.tsmiUpdateSelected.Text = "Update Selected";
            this.tsmiUpdateSelected.Click += new System.EventHandler(this.tsmiUpdateSelected_Click);
            // 
            // tsmiUpdateToLicensed
            // 
            this.tsmiUpdateToLicensed.Name = "tsmiUpdateToLicensed";
            this.tsmiUpdateToLicensed.Size = new System.Drawing.Size(179, 22);
            this.tsmiUpdateToLicensed.Text = "Update to Licensed";
            this.tsmiUpdateToLicensed.Click += new System.EventHandler(this.ctsmiUpdateToLicensed_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(176, 6);
            // 
            // tsmiCheckAll
            // 
            this.tsmiCheckAll.Name = "tsmiCheckAll";
            this.tsmiCheckAll.Size = new System.Drawing.Size(179, 22);
            this.tsmiCheckAll.Text = "Check &All Products";
            this.tsmiCheckAll.Click += new System.EventHandler(this.tsmiCheckAll_Click);
            // 
            // tsmiUpdateAll
            // 
            this.tsmiUpdateAll.Name = "tsmiUpdateAll";
            this.tsmiUpdateAll.Size = new System.Drawing.Size(179, 22);
            this.tsmiUpdateAll.Text = "Update A&ll Products";
            this.tsmiUpdateAll.Click += new System.EventHandler(this.tsmiUpdateAll_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(176, 6);
            // 
            // tsmiViewReadme
            // 
            this.tsmiViewReadme.Name = "tsmiViewReadme";
            this.tsmiViewReadme.Size = new System.Drawing.Size(179, 22);
            this.tsmiViewReadme.Text = "View &Readme...";
            this.tsmiViewReadme.Click += new System.EventHandler(this.tsmiViewReadme_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(176, 6);
            // 
            // tsmiDownload
            // 
            this.tsmiDownload.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiDownloadLatest,
            this.tsmiDownloadLicensed});
            this.tsmiDownload.Name = "tsmiDownload";
            this.tsmiDownload.Size = new System.Drawing.Size(179, 22);
            this.tsmiDownload.Text = "Download archive";
            // 
            // tsmiDownloadLatest
            // 
            this.tsmiDownloadLatest.Name = "tsmiDownloadLatest";
            this.tsmiDownloadLatest.Size = new System.Drawing.Size(120, 22);
            this.tsmiDownloadLatest.Text = "Latest";
            this.tsmiDownloadLatest.Click += new System.EventHandler(this.tsmiDownloadLatest_Click);
            // 
            // tsmiDownloadLicensed
            // 
            this.tsmiDownloadLicensed.Name = "tsmiDownloadLicensed";
            this.tsmiDownloadLicensed.Size = new System.Drawing.Size(120, 22);
            this.tsmiDownloadLicensed.Text = "Licensed";
            this.tsmiDownloadLicensed.Click += new System.EventHandler(this.tsmiDownloadLicensed_Click);
            // 
            // tsmiHelp
            // 
            this.tsmiHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOnlineHelp,
            this.tsmiViewMyReadme,
            this.toolStripSeparator8,
            this.tsmiAbout});
            this.tsmiHelp.Name = "tsmiHelp";
            this.tsmiHelp.Size = new System.Drawing.Size(44, 23);
            this.tsmiHelp.Text = "&Help";
            // 
            // tsmiOnlineHelp
            // 
            this.tsmiOnlineHelp.Name = "tsmiOnlineHelp";
            this.tsmiOnlineHelp.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.tsmiOnlineHelp.Size = new System.Drawing.Size(165, 22);
            this.tsmiOnlineHelp.Text = "Online &Help...";
            this.tsmiOnlineHelp.Click += new System.EventHandler(this.tsmiOnlineHelp_Click);
            // 
            // tsmiViewMyReadme
            // 
            this.tsmiViewMyReadme.Name = "tsmiViewMyReadme";
            this.tsmiViewMyReadme.Size = new System.Drawing.Size(165, 22);
            this.tsmiViewMyReadme.Text = "&Release Notes...";
            this.tsmiViewMyReadme.Click += new System.EventHandler(this.tsmiViewMyReadme_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(162, 6);
            // 
            // tsmiAbout
            // 
            this.tsmiAbout.Name = "tsmiAbout";
            this.tsmiAbout.Size = new System.Drawing.Size(165, 22);
            this.tsmiAbout.Text = "&About...";
            this.tsmiAbout.Click += new System.EventHandler(this.tsmiAbout_Click);
            // 
            // tscbFilter
            // 
            this.tscbFilter.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tscbFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tscbFilter.Name = "tscbFilter";
            this.tscbFilter.Size = new System.Drawing.Size(160, 23);
            this.tscbFilter.ToolTipText = "Filter products by platform (Ctrl+T)";
            // 
            // tstbTextFind
            // 
            this.tstbTextFind.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tstbTextFind.Name = "tstbTextFind";
            this.tstbTextFind.Size = new System.Drawing.Size(100, 23);
            this.tstbTextFind.ToolTipText = "Find text (Ctrl+F)";
            // 
            // ssMain
            // 
            this.ssMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsslMain,
            this.tspbMain});
            this.ssMain.Location = new System.Drawing.Point(0, 561);
            this.ssMain.Name = "ssMain";
            this.ssMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.ssMain.Size = new System.Drawing.Size(955, 22);
            this.ssMain.TabIndex = 4;
            this.ssMain.Text = "statusStrip1";
            // 
            // tsslMain
            // 
            this.tsslMain.BackColor = System.Drawing.SystemColors.Control;
            this.tsslMain.Name = "tsslMain";
            this.tsslMain.Size = new System.Drawing.Size(940, 17);
            this.tsslMain.Spring = true;
            this.tsslMain.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tspbMain
            // 
            this.tspbMain.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tspbMain.Name = "tspbMain";
            this.tspbMain.Size = new System.Drawing.Size(100, 16);
            this.tspbMain.Visible = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 27);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.fgMain);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.updateLogCtl);
            this.splitContainer1.Panel2.Controls.Add(this.tsLog);
            this.splitContainer1.Size = new System.Drawing.Size(955, 534);
            this.splitContainer1.SplitterDistance = 314;
            this.splitContainer1.TabIndex = 6;
            // 
            // fgMain
            // 
            this.fgMain.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
            this.fgMain.AllowEditing = false;
            this.fgMain.AllowMerging = C1.Win.C1FlexGrid.AllowMergingEnum.FixedOnly;
            this.fgMain.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
            this.fgMain.AutoClipboard = true;
            this.fgMain.ColumnInfo = resources.GetString("fgMain.ColumnInfo");
            this.fgMain.ContextMenuStrip = this.cmsMain;
            this.fgMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fgMain.Location = new System.Drawing.Point(0, 0);
            this.fgMain.Name = "fgMain";
            this.fgMain.Rows.Count = 2;
            this.fgMain.Rows.DefaultSize = 17;
            this.fgMain.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.ListBox;
            this.fgMain.ShowCursor = true;
            this.fgMain.Size = new System.Drawing.Size(955, 314);
            this.fgMain.StyleInfo = resources.GetString("fgMain.StyleInfo");
            this.fgMain.TabIndex = 1;
            this.fgMain.Tree.Column = 1;
            this.fgMain.VisualStyle = C1.Win.C1FlexGrid.VisualStyle.Office2010Silver;
            this.fgMain.KeyDown += new System.Windows.Forms.KeyEventHandler(this.fgMain_KeyDown);
            this.fgMain.MouseMove += new System.Windows.Forms.MouseEventHandler(this.fgMain_MouseMove);
            // 
            // updateLogCtl
            // 
            this.updateLogCtl.BackColor = System.Drawing.SystemColors.Window;
            this.updateLogCtl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.updateLogCtl.Location = new System.Drawing.Point(0, 25);
            this.updateLogCtl.Margin = new System.Windows.Forms.Padding(0);
            this.updateLogCtl.MinimumSize = new System.Drawing.Size(0, 120);
            this.updateLogCtl.Name = "updateLogCtl";
            this.updateLogCtl.Size = new System.Drawing.Size(955, 191);
            this.updateLogCtl.TabIndex = 0;
            // 
            // tsLog
            // 
            this.tsLog.BackColor = System.Drawing.SystemColors.Window;
            this.tsLog.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsLog.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbHideShowLog,
            this.tslLogTitle});
            this.tsLog.Location = new System.Drawing.Point(0, 0);
            this.tsLog.Name = "tsLog";
            this.tsLog.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.tsLog.Size = new System.Drawing.Size(955, 25);
            this.tsLog.TabIndex = 2;
            this.tsLog.Text = "toolStrip1";
            // 
            // tsbHideShowLog
            // 
            this.tsbHideShowLog.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.tsbHideShowLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbHideShowLog.Image = global::LorvoVik.Properties.Resources.navigate_close;
            this.tsbHideShowLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbHideShowLog.Name = "tsbHideShowLog";
            this.tsbHideShowLog.Size = new System.Drawing.Size(23, 22);
            this.tsbHideShowLog.Text = "toolStripButton1";
            this.tsbHideShowLog.ToolTipText = "Toggle the visibility of update log";
            this.tsbHideShowLog.Click += new System.EventHandler(this.tsbHideShowLog_Click);
            // 
            // tslLogTitle
            // 
            this.tslLogTitle.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.tslLogTitle.Name = "tslLogTitle";
            this.tslLogTitle.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.tslLogTitle.Size = new System.Drawing.Size(74, 22);
            this.tslLogTitle.Text = "Update Log:";
            this.tslLogTitle.Click += new System.EventHandler(this._btnViewLog_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(955, 583);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.ssMain);
            this.Controls.Add(this.msMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.msMain;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "VelteNor Studio Live";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.cmsMain.ResumeLayout(false);
            this.msMain.ResumeLayout(false);
            this.msMain.PerformLayout();
            this.ssMain.ResumeLayout(false);
            this.ssMain.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.fgMain)).EndInit();
            this.tsLog.ResumeLayout(false);
            this.tsLog.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

      #endregion

    private System.Windows.Forms.MenuStrip msMain;
    private System.Windows.Forms.ToolStripMenuItem tsmiFile;
    private System.Windows.Forms.ToolStripMenuItem tsmiOptions;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripMenuItem tsmiExit;
    private System.Windows.Forms.StatusStrip ssMain;
    private System.Windows.Forms.ToolStripMenuItem tsmiActions;
    private System.Windows.Forms.ToolStripMenuItem tsmiCheckSelected;
    private System.Windows.Forms.ToolStripMenuItem tsmiUpdateSelected;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripMenuItem tsmiCheckAll;
    private System.Windows.Forms.ToolStripMenuItem tsmiUpdateAll;
    private System.Windows.Forms.ContextMenuStrip cmsMain;
    private System.Windows.Forms.ToolStripMenuItem ctsmiCheckSelected;
    private System.Windows.Forms.ToolStripMenuItem ctsmiUpdateSelected;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripStatusLabel tsslMain;
    private System.Windows.Forms.ToolStripProgressBar tspbMain;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
    private System.Windows.Forms.ToolStripMenuItem tsmiViewReadme;
    private System.Windows.Forms.ToolStripMenuItem ctsmiViewReadme;
    private System.Windows.Forms.ToolStripMenuItem tsmiHelp;
    private System.Windows.Forms.ToolStripMenuItem tsmiAbout;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private UpdateLogCtl updateLogCtl;
    private System.Windows.Forms.ToolStrip tsLog;
    private System.Windows.Forms.ToolStripButton tsbHideShowLog;
    private System.Windows.Forms.ToolStripLabel tslLogTitle;
    private System.Windows.Forms.ToolStripMenuItem ctsmiUpdateToLicensed;
    private System.Windows.Forms.ToolStripMenuItem tsmiUpdateToLicensed;
    private C1.Win.C1FlexGrid.C1FlexGrid fgMain;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
    private System.Windows.Forms.ToolStripMenuItem tsmiEdit;
    private System.Windows.Forms.ToolStripMenuItem tsmiCopy;
    private System.Windows.Forms.ToolTip ttMain;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
    private System.Windows.Forms.ToolStripMenuItem tsmiSelectAll;
    private System.Windows.Forms.ToolStripMenuItem tsmiDownload;
    private System.Windows.Forms.ToolStripMenuItem tsmiDownloadLatest;
    private System.Windows.Forms.ToolStripMenuItem tsmiDownloadLicensed;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
    private System.Windows.Forms.ToolStripMenuItem ctsmiDownload;
    private System.Windows.Forms.ToolStripMenuItem ctsmiDownloadLatest;
    private System.Windows.Forms.ToolStripMenuItem ctsmiDownloadLicensed;
    private System.Windows.Forms.ToolStripMenuItem ctsmiMoreBuilds;
    private System.Windows.Forms.ToolStripMenuItem tsmiOnlineHelp;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
    private System.Windows.Forms.ToolStripMenuItem tsmiViewMyReadme;
    private System.Windows.Forms.ToolStripComboBox tscbFilter;
    private System.Windows.Forms.ToolStripTextBox tstbTextFind;


  }
}
