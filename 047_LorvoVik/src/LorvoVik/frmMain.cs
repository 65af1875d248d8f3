/*
 * Main window of a desktop updater that lists locally found component products in a two-level tree
 * grid, asks a web service for newer builds, and downloads, installs and optionally registers them
 * in the GAC. Startup in frmMain_Load follows a fixed order: options are read, the product list is
 * populated, GAC entries removed by the constructor are reinstalled, the updater checks for a
 * newer build of itself, and only then are the topic bar and grid built. The grid is the shared
 * state: its hidden prefix column keys each row into UpdateEngine.ProductList, and its Update and
 * GAC check boxes decide what UpdateComponents processes. UpdateStatus copies command state, the
 * current selection and product details into the topic bar after most actions.
 */
using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Threading;
using System.Reflection;
using System.Resources;
using System.Diagnostics;
using C1.Win.C1Command;
using C1.Win.C1TopicBar;
using C1.Win.C1FlexGrid;


namespace LorvoVik
{
	public class frmMain : System.Windows.Forms.Form
	{
		#region grid variables
		/// <summary>
		/// Column positions. They must match the order in which _InitGrid assigns the COLNAME_
		/// names, because fgList_MouseDown compares a hit column against COLINDEX_INFO directly
		/// instead of looking the column up by name.
		/// </summary>
		private const int COLINDEX_NAME = 0;
		private const int COLINDEX_PREFIX = 1;
		private const int COLINDEX_FILEVER = 2;
		private const int COLINDEX_CHECK = 3;
		private const int COLINDEX_UPDTVER = 4;
		private const int COLINDEX_UPDATE = 5;
		private const int COLINDEX_GAC = 6;
		private const int COLINDEX_INSTALLED = 7;
		private const int COLINDEX_INFO = 8;

		/// <summary>
		/// Column keys used for every cell lookup such as fgList[row, COLNAME_PREFIX]. The info
		/// name is also the resource key that _GetInfoIcon reads the readme icon from.
		/// </summary>
		private const string COLNAME_NAME = "name";
		private const string COLNAME_PREFIX = "prefix";
		private const string COLNAME_FILEVER = "fileVer";
		private const string COLNAME_CHECK = "check";
		private const string COLNAME_UPDTVER = "updateVer";
		private const string COLNAME_UPDATE = "update";
		private const string COLNAME_GAC = "gac";
		private const string COLNAME_INSTALLED = "installed";
		private const string COLNAME_INFO = "info";
		#endregion

        /// <summary>
        /// Signature of the actions stored on topic bar links; _topicBar_LinkClick casts the
        /// clicked link's Tag back to this type and invokes it.
        /// </summary>
        private delegate void TopicLinkClick();

		#region window tab names
		/// <summary>
		/// Page positions, matching the order in which _PopulateTopicBar adds the four pages.
		/// </summary>
		private const int C_LIVE_PAGE = 0;
		private const int C_STUDIO_PAGE = 1;
		private const int C_PRODUCT_PAGE = 2;
		private const int C_DETAILS_PAGE = 3;
		#endregion

		#region task link indexes
		/// <summary>
		/// Link positions within each page, matching the order of the Links.Add calls in
		/// _PopulateTopicBar. UpdateStatus enables and relabels links through these numbers, so
		/// reordering the links there means changing these too.
		/// </summary>
		private const int C_LIVE_CHECK = 0;
		private const int C_LIVE_UPDATE = 1;

		private const int C_STUDIO_UPDATE = 0;
		private const int C_STUDIO_GAC = 1;

		private const int C_PROD_UPDATE = 0;
		private const int C_PROD_INSTALL_GAC = 1;
		private const int C_PROD_REMOVE_GAC = 2;
		#endregion

		#region Controls

		private C1.Win.C1Command.C1CommandHolder CommandHolder;


		private System.Windows.Forms.Label lblGacWarn;

		private System.Windows.Forms.HelpProvider MyHelp;
		private C1.Win.C1Command.C1CommandMenu sub_menuItem1;
		private C1.Win.C1Command.C1CommandLink menuItem3;
		private C1.Win.C1Command.C1CommandMenu sub_menuItem3;
		#endregion
		private C1.Win.C1Command.C1CommandLink cmdHelp;
		private C1.Win.C1Command.C1CommandLink Exit;
		private C1.Win.C1Command.C1CommandLink miAbout;
		private C1.Win.C1Command.C1Command cmd_miAbout;
		private C1.Win.C1Command.C1CommandLink miOptions;
		private C1.Win.C1Command.C1MainMenu mnuMain;
		private C1.Win.C1Command.C1CommandLink miFile;
		private C1.Win.C1Command.C1Command miCheck;
		private C1.Win.C1Command.C1Command miUpdate;
		private C1.Win.C1Command.C1Command cmd_miOptions;
		private C1.Win.C1Command.C1Command cmd_Exit;
		private C1.Win.C1Command.C1CommandLink c1CommandLink6;
		private C1.Win.C1Command.C1CommandMenu mnuActions;
		private System.Windows.Forms.ImageList ilCommands;
		private C1.Win.C1Command.C1Command HelpLink;

		private System.Windows.Forms.StatusBar sbMain;
		private System.Windows.Forms.StatusBarPanel sbLeft;
		private System.Windows.Forms.StatusBarPanel sbRight;

		private C1.Win.C1Command.C1Command miRestore;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Set by _RemoveGacDependencies when the matching library was found in the GAC and
		/// removed, so that _RestoreGacDependencies knows which ones to reinstall after the product
		/// list exists.
		/// </summary>
		private bool _gacCommand = false;
		private bool _gacFlex = false;
		private bool _gacZip = false;
		/// <summary>
		/// Makes the restart prompt for elvera-prefixed rows appear at most once per run; it is set
		/// only when the user accepts the prompt.
		/// </summary>
		private bool _warnedAboutRestart = false;

		/// <summary>
		/// Value the next header click writes into every eligible Update or GAC cell. Each click
		/// flips it, so the first click after load writes false and the second writes true.
		/// </summary>
		private bool _updateAllCheck = false;
		private bool _gacAllCheck = false;
		private bool _viewAll = false;
		/// <summary>
		/// Form-side copy of a stop request, read by the connection wait loops; _ForceStop and
		/// _ResetStop keep it in step with UpdateEngine._forceStop, which the per-product check
		/// loop reads.
		/// </summary>
		private bool _forceStop = false;
		/// <summary>
		/// Records a close attempt made while a check was running; _EnableUI closes the form once
		/// the check has ended.
		/// </summary>
		private bool _closeReq = false;
		/// <summary>
		/// True between _DisableUI and _EnableUI; CheckUpdates uses it to turn the check command
		/// into a stop request.
		/// </summary>
		private bool _checkingUpdates = false;
		/// <summary>
		/// Readme icon loaded by _InitGrid and placed in the Info column of rows whose product has
		/// a latest build.
		/// </summary>
		private Image _infoIcon = null;

		/// <summary>
		/// Created lazily by the UpdateEngine property; most code reaches the engine through that
		/// property rather than this field.
		/// </summary>
		private UpdateEngine _updateEngine = null;

		/// <summary>
		/// Outcome of a connection attempt, turned into text for the second status bar panel by
		/// _ShowConn.
		/// </summary>
		private enum ConnectionEnum
		{
			Success		= 0,
			Fail		= 1,
			Abort		= 2,
			TimeOut		= 3
		}

		private System.Windows.Forms.Panel _panelTopic;
		private C1.Win.C1FlexGrid.C1FlexGrid fgList;
		private C1.Win.C1Command.C1CommandLink _cmdDelimiter;
		
		private C1.Win.C1Command.C1CommandLink _cmd_CheckUpdates;
		private C1.Win.C1Command.C1CommandLink cmd_Update;
		private C1.Win.C1Command.C1Command _cmdDelimiter2;

		private C1.Win.C1Command.C1CommandLink _cmdDelim;
		private C1.Win.C1Command.C1Command _cmd_Delimiter;
		private C1.Win.C1Command.C1CommandLink c1CommandLink1;
		private System.Windows.Forms.ImageList _topicLinkImages;
		private C1.Win.C1Command.C1CommandLink c1CommandLink2;
		private C1.Win.C1Command.C1Command cmdUpdateLicense;
        private C1.Win.C1Command.C1CommandLink c1CommandLink3;
        private C1.Win.C1Command.C1Command cmdSep2;
		private System.Windows.Forms.ImageList _topicImageList;
		
		private C1.Win.C1TopicBar.C1TopicBar _topicBar;
		private System.Windows.Forms.StatusBarPanel sbPanel1;
		private System.Windows.Forms.StatusBarPanel sbPanel2;

		/// <summary>
		/// Set by fgList_SelChange. A product row sets both fields, the product and its studio; a
		/// studio header row sets only the studio and clears the product.
		/// </summary>
		private C1Product _selectedProduct;
		private C1Product _selectedStudio;

		private FormPositionSaver _formSaver = new FormPositionSaver();

		public frmMain()
		{
			// GAC entries are removed before InitializeComponent creates any C1Command or
			// C1FlexGrid control. This call also reaches the UpdateEngine property, so the engine
			// is first created here.
			_RemoveGacDependencies();
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmMain));
			this.mnuMain = new C1.Win.C1Command.C1MainMenu();
			this.CommandHolder = new C1.Win.C1Command.C1CommandHolder();
			this.sub_menuItem1 = new C1.Win.C1Command.C1CommandMenu();
			this.miOptions = new C1.Win.C1Command.C1CommandLink();
			this.cmd_miOptions = new C1.Win.C1Command.C1Command();
			this._cmdDelimiter = new C1.Win.C1Command.C1CommandLink();
			this._cmd_Delimiter = new C1.Win.C1Command.C1Command();
			this.Exit = new C1.Win.C1Command.C1CommandLink();
			this.cmd_Exit = new C1.Win.C1Command.C1Command();
			this.sub_menuItem3 = new C1.Win.C1Command.C1CommandMenu();
			this.cmdHelp = new C1.Win.C1Command.C1CommandLink();
			this.HelpLink = new C1.Win.C1Command.C1Command();
			this.miAbout = new C1.Win.C1Command.C1CommandLink();
			this.cmd_miAbout = new C1.Win.C1Command.C1Command();
			this.miCheck = new C1.Win.C1Command.C1Command();
			this.miUpdate = new C1.Win.C1Command.C1Command();
			this.mnuActions = new C1.Win.C1Command.C1CommandMenu();
			this._cmd_CheckUpdates = new C1.Win.C1Command.C1CommandLink();
			this.cmd_Update = new C1.Win.C1Command.C1CommandLink();
			this._cmdDelim = new C1.Win.C1Command.C1CommandLink();
			this._cmdDelimiter2 = new C1.Win.C1Command.C1Command();
			this.c1CommandLink2 = new C1.Win.C1Command.C1CommandLink();
			this.cmdUpdateLicense = new C1.Win.C1Command.C1Command();
			this.c1CommandLink3 = new C1.Win.C1Command.C1CommandLink();
			this.cmdSep2 = new C1.Win.C1Command.C1Command();
			this.c1CommandLink1 = new C1.Win.C1Command.C1CommandLink();
			this.miRestore = new C1.Win.C1Command.C1Command();
			this.ilCommands = new System.Windows.Forms.ImageList(this.components);
			this.miFile = new C1.Win.C1Command.C1CommandLink();
			this.c1CommandLink6 = new C1.Win.C1Command.C1CommandLink();
			this.menuItem3 = new C1.Win.C1Command.C1CommandLink();
			this.lblGacWarn = new System.Windows.Forms.Label();
			this.MyHelp = new System.Windows.Forms.HelpProvider();
			this.sbMain = new System.Windows.Forms.StatusBar();
			this.sbLeft = new System.Windows.Forms.StatusBarPanel();
			this.sbRight = new System.Windows.Forms.StatusBarPanel();
			this._panelTopic = new System.Windows.Forms.Panel();
			this.fgList = new C1.Win.C1FlexGrid.C1FlexGrid();
			this._topicLinkImages = new System.Windows.Forms.ImageList(this.components);
			this._topicImageList = new System.Windows.Forms.ImageList(this.components);
			this.sbPanel1 = new System.Windows.Forms.StatusBarPanel();
			this.sbPanel2 = new System.Windows.Forms.StatusBarPanel();
			((System.ComponentModel.ISupportInitialize)(this.CommandHolder)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.fgList)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanel1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanel2)).BeginInit();
			this.SuspendLayout();
			// 
			// mnuMain
			// 
			this.mnuMain.CommandHolder = this.CommandHolder;
			this.mnuMain.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																						 this.miFile,
																						 this.c1CommandLink6,
																						 this.menuItem3});
			this.mnuMain.Dock = System.Windows.Forms.DockStyle.Top;
			this.mnuMain.Location = new System.Drawing.Point(0, 0);
			this.mnuMain.Name = "mnuMain";
			this.mnuMain.Size = new System.Drawing.Size(746, 23);
			this.mnuMain.Text = "mainMenu1";
			// 
			// CommandHolder
			// 
			this.CommandHolder.Commands.Add(this.sub_menuItem1);
			this.CommandHolder.Commands.Add(this.sub_menuItem3);
			this.CommandHolder.Commands.Add(this.cmd_miAbout);
			this.CommandHolder.Commands.Add(this.miCheck);
			this.CommandHolder.Commands.Add(this.miUpdate);
			this.CommandHolder.Commands.Add(this.cmd_miOptions);
			this.CommandHolder.Commands.Add(this.cmd_Exit);
			this.CommandHolder.Commands.Add(this.mnuActions);
			this.CommandHolder.Commands.Add(this.HelpLink);
			this.CommandHolder.Commands.Add(this.miRestore);
			this.CommandHolder.Commands.Add(this._cmd_Delimiter);
			this.CommandHolder.Commands.Add(this._cmdDelimiter2);
			this.CommandHolder.Commands.Add(this.cmdUpdateLicense);
			this.CommandHolder.Commands.Add(this.cmdSep2);
			this.CommandHolder.ImageList = this.ilCommands;
			this.CommandHolder.LookAndFeel = C1.Win.C1Command.LookAndFeelEnum.Office2003;
			this.CommandHolder.Owner = this;
			this.sub_menuItem1.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																							  this.miOptions,
																							  this._cmdDelimiter,
																							  this.Exit});
			this.sub_menuItem1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sub_menuItem1.Name = "sub_menuItem1";
			this.sub_menuItem1.Text = "File";
			// 
			// miOptions
			// 
			this.miOptions.Command = this.cmd_miOptions;
			// 
			// cmd_miOptions
			// 
			this.cmd_miOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("cmd_miOptions.Icon")));
			this.cmd_miOptions.Name = "cmd_miOptions";
			this.cmd_miOptions.Text = "Options";
			this.cmd_miOptions.Click += new C1.Win.C1Command.ClickEventHandler(this.miOption_Click);
			// 
			// _cmdDelimiter
			// 
			this._cmdDelimiter.Command = this._cmd_Delimiter;
			this._cmdDelimiter.Delimiter = true;
			this._cmdDelimiter.SortOrder = 1;
			// 
			// _cmd_Delimiter
			// 
			this._cmd_Delimiter.Name = "_cmd_Delimiter";
			this._cmd_Delimiter.Text = "-";
			// 
			// Exit
			// 
			this.Exit.Command = this.cmd_Exit;
			this.Exit.SortOrder = 2;
			this.Exit.Text = "Exit";
			// 
			// cmd_Exit
			// 
			this.cmd_Exit.Name = "cmd_Exit";
			this.cmd_Exit.Text = "Exit";
			this.cmd_Exit.Click += new C1.Win.C1Command.ClickEventHandler(this.Exit_Click);
			// 
			// sub_menuItem3
			// 
			this.sub_menuItem3.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																							  this.cmdHelp,
																							  this.miAbout});
			this.sub_menuItem3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.sub_menuItem3.Name = "sub_menuItem3";
			this.sub_menuItem3.Text = "Help";
			// 
			// cmdHelp
			// 
			this.cmdHelp.Command = this.HelpLink;
			// 
			// HelpLink
			// 
			this.HelpLink.Icon = ((System.Drawing.Icon)(resources.GetObject("HelpLink.Icon")));
			this.HelpLink.Name = "HelpLink";
			this.HelpLink.Text = "Help on VelteNor Studio Live";
			this.HelpLink.Click += new C1.Win.C1Command.ClickEventHandler(this.cmdHelp_Click);
			// 
			// miAbout
			// 
			this.miAbout.Command = this.cmd_miAbout;
			// 
			// cmd_miAbout
			// 
			this.cmd_miAbout.Name = "cmd_miAbout";
			this.cmd_miAbout.Text = "About";
			this.cmd_miAbout.Click += new C1.Win.C1Command.ClickEventHandler(this.miAbout_Click);
			// 
			// miCheck
			// 
			this.miCheck.Image = ((System.Drawing.Image)(resources.GetObject("miCheck.Image")));
			this.miCheck.Name = "miCheck";
			this.miCheck.Text = "Check for Updates";
			this.miCheck.Click += new C1.Win.C1Command.ClickEventHandler(this.miCheck_Click);
			// 
			// miUpdate
			// 
			this.miUpdate.Image = ((System.Drawing.Image)(resources.GetObject("miUpdate.Image")));
			this.miUpdate.Name = "miUpdate";
			this.miUpdate.Text = "Update Components";
			this.miUpdate.Click += new C1.Win.C1Command.ClickEventHandler(this.miUpdate_Click);
			// 
			// mnuActions
			// 
			this.mnuActions.CommandLinks.AddRange(new C1.Win.C1Command.C1CommandLink[] {
																							this._cmd_CheckUpdates,
																							this.cmd_Update,
																							this._cmdDelim,
																							this.c1CommandLink2,
																							this.c1CommandLink3,
																							this.c1CommandLink1});
			this.mnuActions.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.mnuActions.Name = "mnuActions";
			this.mnuActions.Text = "Actions";
			// 
			// _cmd_CheckUpdates
			// 
			this._cmd_CheckUpdates.Command = this.miCheck;
			// 
			// cmd_Update
			// 
			this.cmd_Update.Command = this.miUpdate;
			this.cmd_Update.SortOrder = 1;
			// 
			// _cmdDelim
			// 
			this._cmdDelim.Command = this._cmdDelimiter2;
			this._cmdDelim.Delimiter = true;
			this._cmdDelim.SortOrder = 2;
			// 
			// _cmdDelimiter2
			// 
			this._cmdDelimiter2.Name = "_cmdDelimiter2";
			this._cmdDelimiter2.Text = "-";
			// 
			// c1CommandLink2
			// 
			this.c1CommandLink2.Command = this.cmdUpdateLicense;
			this.c1CommandLink2.SortOrder = 3;
			// 
			// cmdUpdateLicense
			// 
			this.cmdUpdateLicense.Image = ((System.Drawing.Image)(resources.GetObject("cmdUpdateLicense.Image")));
			this.cmdUpdateLicense.Name = "cmdUpdateLicense";
			this.cmdUpdateLicense.Text = "Update license";
			this.cmdUpdateLicense.Click += new C1.Win.C1Command.ClickEventHandler(this.cmdUpdateLicense_Click);
			// 
			// c1CommandLink3
			// 
			this.c1CommandLink3.Command = this.cmdSep2;
			this.c1CommandLink3.SortOrder = 4;
			// 
			// cmdSep2
			// 
			this.cmdSep2.Name = "cmdSep2";
			this.cmdSep2.Text = "-";
			// 
			// c1CommandLink1
			// 
			this.c1CommandLink1.Command = this.miRestore;
			this.c1CommandLink1.SortOrder = 5;
			// 
			// miRestore
			// 
			this.miRestore.Icon = ((System.Drawing.Icon)(resources.GetObject("miRestore.Icon")));
			this.miRestore.Name = "miRestore";
			this.miRestore.Text = "Restore";
			this.miRestore.Click += new C1.Win.C1Command.ClickEventHandler(this.miRestore_Click);
			// 
			// ilCommands
			// 
			this.ilCommands.ImageSize = new System.Drawing.Size(16, 16);
			this.ilCommands.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilCommands.ImageStream")));
			this.ilCommands.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// miFile
			// 
			this.miFile.Command = this.sub_menuItem1;
			// 
			// c1CommandLink6
			// 
			this.c1CommandLink6.Command = this.mnuActions;
			this.c1CommandLink6.SortOrder = 1;
			// 
			// menuItem3
			// 
			this.menuItem3.Command = this.sub_menuItem3;
			this.menuItem3.SortOrder = 2;
			// 
			// lblGacWarn
			// 
			this.lblGacWarn.Location = new System.Drawing.Point(160, 440);
			this.lblGacWarn.Name = "lblGacWarn";
			this.lblGacWarn.Size = new System.Drawing.Size(616, 24);
			this.lblGacWarn.TabIndex = 5;
			this.lblGacWarn.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// sbMain
			// 
			this.sbMain.Location = new System.Drawing.Point(240, 457);
			this.sbMain.Name = "sbMain";
			this.sbMain.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																					   this.sbPanel1,
																					   this.sbPanel2});
			this.sbMain.ShowPanels = true;
			this.sbMain.Size = new System.Drawing.Size(506, 22);
			this.sbMain.SizingGrip = false;
			this.sbMain.TabIndex = 7;
			// 
			// sbLeft
			// 
			this.sbLeft.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.sbLeft.Width = 496;
			// 
			// sbRight
			// 
			this.sbRight.Alignment = System.Windows.Forms.HorizontalAlignment.Right;
			this.sbRight.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Contents;
			this.sbRight.Width = 10;
			// 
			// _panelTopic
			// 
			this._panelTopic.Dock = System.Windows.Forms.DockStyle.Left;
			this._panelTopic.Location = new System.Drawing.Point(0, 23);
			this._panelTopic.Name = "_panelTopic";
			this._panelTopic.Size = new System.Drawing.Size(240, 456);
			this._panelTopic.TabIndex = 10;
			// 
			// fgList
			// 
			this.fgList.AllowDragging = C1.Win.C1FlexGrid.AllowDraggingEnum.None;
			this.fgList.AllowResizing = C1.Win.C1FlexGrid.AllowResizingEnum.None;
			this.fgList.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
			this.fgList.ColumnInfo = "10,1,0,0,0,85,Columns:";
			this.fgList.Dock = System.Windows.Forms.DockStyle.Fill;
			this.fgList.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.None;
			this.fgList.HighLight = C1.Win.C1FlexGrid.HighLightEnum.Never;
			this.fgList.Location = new System.Drawing.Point(240, 23);
			this.fgList.Name = "fgList";
			this.fgList.Rows.DefaultSize = 17;
			this.fgList.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Cell;
			this.fgList.Size = new System.Drawing.Size(506, 434);
			this.fgList.StyleInfo = @"Normal{Font:Microsoft Sans Serif, 8.25pt;}	Alternate{}	Fixed{BackColor:Control;ForeColor:ControlText;Border:Flat,1,ControlDark,Both;}	Highlight{Font:Microsoft Sans Serif, 8.25pt;BackColor:ControlLight;ForeColor:WindowText;}	Focus{Font:Microsoft Sans Serif, 8.25pt;BackColor:ControlLight;}	Editor{}	Search{BackColor:Highlight;ForeColor:HighlightText;}	Frozen{BackColor:Beige;}	NewRow{}	EmptyArea{BackColor:AppWorkspace;Border:Flat,1,ControlDarkDark,Both;}	GrandTotal{BackColor:Black;ForeColor:White;}	Subtotal0{BackColor:ControlDarkDark;ForeColor:White;}	Subtotal1{BackColor:ControlDarkDark;ForeColor:White;}	Subtotal2{BackColor:ControlDarkDark;ForeColor:White;}	Subtotal3{BackColor:ControlDarkDark;ForeColor:White;}	Subtotal4{BackColor:ControlDarkDark;ForeColor:White;}	Subtotal5{BackColor:ControlDarkDark;ForeColor:White;}	SelectedColumnHeader{}	SelectedRowHeader{}	";
			this.fgList.TabIndex = 11;
			this.fgList.Tree.Style = C1.Win.C1FlexGrid.TreeStyleFlags.Lines | C1.Win.C1FlexGrid.TreeStyleFlags.Symbols 
				| C1.Win.C1FlexGrid.TreeStyleFlags.Leaf;
			this.fgList.Resize += new System.EventHandler(this.fgList_Resize);
			this.fgList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.fgList_MouseDown);
			this.fgList.AfterEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.fgList_AfterEdit);
			this.fgList.SelChange += new System.EventHandler(this.fgList_SelChange);
			this.fgList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.fgList_MouseMove);
			this.fgList.BeforeEdit += new C1.Win.C1FlexGrid.RowColEventHandler(this.fgList_BeforeEdit);
			this.fgList.OwnerDrawCell += new C1.Win.C1FlexGrid.OwnerDrawCellEventHandler(this.fgList_OwnerDrawCell);
			this.fgList.AfterCollapse += new C1.Win.C1FlexGrid.RowColEventHandler(this.fgList_AfterCollapse);
			// 
			// _topicLinkImages
			// 
			this._topicLinkImages.ImageSize = new System.Drawing.Size(16, 16);
			this._topicLinkImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_topicLinkImages.ImageStream")));
			this._topicLinkImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// _topicImageList
			// 
			this._topicImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this._topicImageList.ImageSize = new System.Drawing.Size(32, 32);
			this._topicImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_topicImageList.ImageStream")));
			this._topicImageList.TransparentColor = System.Drawing.Color.Fuchsia;
			// 
			// sbPanel1
			// 
			this.sbPanel1.Width = 300;
			// 
			// sbPanel2
			// 
			this.sbPanel2.Width = 400;
			// 
			// frmMain
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(746, 479);
			this.Controls.Add(this.fgList);
			this.Controls.Add(this.sbMain);
			this.Controls.Add(this._panelTopic);
			this.Controls.Add(this.lblGacWarn);
			this.Controls.Add(this.mnuMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(700, 500);
			this.Name = "frmMain";
			this.Text = "VelteNor Studio Live";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmMain_Closing);
			this.Load += new System.EventHandler(this.frmMain_Load);
			((System.ComponentModel.ISupportInitialize)(this.CommandHolder)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.fgList)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanel1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sbPanel2)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Runs the message loop on this form; all startup work happens in frmMain_Load.
			Application.Run(new frmMain());
		}

		#region Form Events

		private void frmMain_Load(object sender, System.EventArgs e)
		{	
			// The form stays hidden behind a splash screen for the whole startup; each step pumps
			// messages with Application.DoEvents so the splash text repaints.
			this.Hide();

			_LoadOptions();
			_formSaver.FormLoad(this, e);
			_formSaver.MonitorMainForm(this);

			// Grid drawing stays off until all rows are filled and is switched back on at the end
			// of this method.
			this.fgList.Redraw = false;
			Splash sscreen = new Splash();
			sscreen.Show();
			sscreen.Refresh();

			lblGacWarn.Visible = false;
			lblGacWarn.ForeColor = Color.White;
			lblGacWarn.BackColor = Color.DarkRed;
			_warnedAboutRestart = false;

			// Only records whether a devenv process exists; the warning is shown after the main
			// window appears. A failed process query is logged and treated as none found.
			bool procFound = false;
			try 
			{
				sscreen.AddLoadEvent("Checking Running Processes");
				Application.DoEvents();
				Process[] proc = Process.GetProcessesByName("devenv");
				if ((proc != null) && (proc.Length > 0))
				{
					procFound = true;
				}
			}
			catch(Exception ex) 
			{
				_writeErrorLog("Process Check Error: " + ex.Message);
			}

			sscreen.AddLoadEvent("Searching Local Machine for C1Products");
			Application.DoEvents();
			try
			{
				// Populate fills UpdateEngine.ProductList; a failure is logged and startup
				// continues with whatever list exists.
				UpdateEngine.Populate();
			} 
			catch(Exception ex) 
			{
				_writeErrorLog("[Populate Error] " + ex.Message);
			}

			// Must follow Populate, because reinstalling looks products up by prefix to find their
			// install folders.
			_RestoreGacDependencies();
			sscreen.AddLoadEvent("Checking for ElveRa Updates");
			Application.DoEvents();
			// _UpdateLive can close and dispose this form to hand over to the self-update program;
			// then the splash is disposed and loading stops here.
			_UpdateLive(sscreen);
			if (this.IsDisposed)
			{
				sscreen.Close();
				sscreen.Dispose();
				return;
			}

			sscreen.AddLoadEvent("Populating Product Grid");
			Application.DoEvents();
			// UpdateStatus writes into _topicBar without a null check, so the topic bar is built
			// before the grid is initialised and filled.
			_PopulateTopicBar();
			_InitGrid();
			_FillGrid();

			sscreen.AddLoadEvent("Clearing Tempororary Files");
			Application.DoEvents();
			UpdateEngine.CleanLuuFiles();

			sscreen.Close();
			this.Show();
			sscreen.Dispose();

			if (procFound)
			{
				MessageBox.Show("ElveRa has detected one or more instances of Visual Studio .NET Running.  It is recommended that you close all instances of Visual Studio before updating.", "VS.NET Running");
			}

			// Both header toggles start at false, so the first header click on either column
			// clears it.
			_SetUpdateButtonStatus();
			_updateAllCheck = false;
			_gacAllCheck = false;

			this.fgList.Redraw = true;
			this.Refresh();
			// Sizes the name column after Show and Refresh, so the width comes from the grid's
			// displayed client area.
			_LayoutList();
		}

		private void _LayoutList() 
		{
			// The other visible columns are 100 + 105 + 45 + 45 + 55 = 350 wide, so the name
			// column takes the rest; a 506-pixel client area leaves 506 - 350 - 1 = 155.
			int infoWidth = 350;

			fgList.Cols[COLNAME_NAME].Width = fgList.ClientRectangle.Width - infoWidth - 1;
		}

		private void frmMain_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A close during an update check is cancelled and turned into a stop request;
			// _EnableUI calls Close again once the check unwinds.
			if (_checkingUpdates)
			{
				_ForceStop();
				e.Cancel = true;
				_closeReq = true;
				return;
			}

			// On a real close, temporary files and readmes are removed and options.cfg is
			// rewritten.
			UpdateEngine.CleanTempFiles();
			UpdateEngine.CleanReadmes();
			_SaveOptions();
		}

		/// <summary>
		/// Re-lays out the name column after a node collapses or expands.
		/// </summary>
		private void fgList_AfterCollapse(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
			if (! fgList.Rows[e.Row].Node.Collapsed)
			{
				for(int row = 1; row < fgList.Rows.Count; row++) 
				{
					if (fgList.Rows[row].Node.Level > 0)
					{
						string prefix = fgList[row, COLNAME_PREFIX].ToString();
						C1Product product = UpdateEngine.ProductList[prefix];

					}
				}
			}
			_LayoutList();
		}

		private void fgList_SelChange(object sender, System.EventArgs e)
		{
			// Maps the current row to the selection fields. The row's prefix looks up a product; a
			// product whose Studio is "studios" is a studio header. A row with no prefix leaves
			// the selection unchanged.
			if (fgList.Row > 0)
			{
				string prefix = (string) fgList[fgList.Row, COLNAME_PREFIX];
				if (prefix == null)
					return;
				C1Product product = UpdateEngine.ProductList[prefix];
				if (product.Studio != "studios")
				{
					_selectedProduct = product;
					C1Product studio = UpdateEngine.ProductList[product.Studio];
					_selectedStudio = studio;
				}
				else
				{
					_selectedProduct = null;
					_selectedStudio = product;
				}
				// The focus style copies the font of the row's own style so the focused cell
				// matches its row: Updatable wins over Latest, otherwise Normal. Studio headers
				// get a black background with the studio header font.
				if (SelectedProduct != null)
				{
					fgList.Styles["Focus"].BackColor = SystemColors.ControlLight;
					if (SelectedProduct.Updatable)
						fgList.Styles["Focus"].Font = ((C1.Win.C1FlexGrid.C1FlexGridBase)fgList).Styles["Updatable"].Font;
					else if (SelectedProduct.LatestInstalled)
						fgList.Styles["Focus"].Font = ((C1.Win.C1FlexGrid.C1FlexGridBase)fgList).Styles["Latest"].Font;
					else
						fgList.Styles["Focus"].Font = ((C1.Win.C1FlexGrid.C1FlexGridBase)fgList).Styles["Normal"].Font;
				}
				else if (SelectedStudio != null)
				{
					fgList.Styles["Focus"].BackColor = Color.Black;
					fgList.Styles["Focus"].Font = ((C1.Win.C1FlexGrid.C1FlexGridBase)fgList).Styles["c1StudioNet"].Font;
				}
			}
			// Runs for every selection change, including moves onto row 0.
			UpdateStatus();
		}

		private void fgList_Resize(object sender, EventArgs e)
		{
			// Layout errors raised during a resize are ignored.
			try
			{
				_LayoutList();
			} catch
			{}
		}

		private void fgList_AfterEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
			// Only product rows (level 1) affect the GAC warning and the Update button;
			// UpdateStatus runs after every edit.
			if (((C1.Win.C1FlexGrid.C1FlexGridBase)fgList).Rows[e.Row].Node.Level > 0) 
			{
				if (e.Col == fgList.Cols[COLNAME_GAC].Index)
					_UpdateGacWarning();
				if (e.Col == fgList.Cols[COLNAME_UPDATE].Index)
					_SetUpdateButtonStatus();
			}
			UpdateStatus();
		}

		private void fgList_BeforeEdit(object sender, C1.Win.C1FlexGrid.RowColEventArgs e)
		{
			if (e.Row == 0)
				return;

			// Blocks ticking Update or GAC on rows with nothing to install: an empty available
			// version, text containing Update (the "Update: ..." and "Update Failed" markers) or
			// "Latest Installed". After a successful update a row reads "Update: ..." and its
			// boxes can no longer be edited.
			if (((C1.Win.C1FlexGrid.C1FlexGridBase)fgList).Rows[e.Row].Node.Level > 0) 
			{
				string val = (string)fgList[e.Row, COLNAME_UPDTVER];
				bool noUpdate = (
					((string) fgList[e.Row, COLNAME_UPDTVER] == "") ||
					(val.IndexOf("Update") > -1) ||
					((string) fgList[e.Row, COLNAME_UPDTVER] == "Latest Installed"));

				if (noUpdate && (e.Col == fgList.Cols[COLNAME_UPDATE].Index)) 
				{
					e.Cancel = true;
					return;
				} 
				else if (noUpdate && (e.Col == fgList.Cols[COLNAME_GAC].Index)) 
				{
					e.Cancel = true;
				}
			}
		}

		private void fgList_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Handles three kinds of click: the Info column opens the readme, an Update click on
			// an elvera-prefixed row asks about restarting, and a click on the caption row sets a
			// whole column.
			C1.Win.C1FlexGrid.HitTestInfo hi = fgList.HitTest(e.X, e.Y);

			if ((hi.Row > 0) && (fgList.Rows[hi.Row].Node.Level > 0)) 
			{
				string val = (string)fgList[hi.Row, COLNAME_UPDTVER];
				if (hi.Column == COLINDEX_INFO)
				{
					string prefix = (string)fgList[hi.Row, COLNAME_PREFIX];
					_OpenReadMe(prefix);
				}
				bool firstSelect = 
					(hi.Column == fgList.Cols[COLNAME_UPDATE].Index)
					&& ((string)fgList[hi.Row, COLNAME_PREFIX]).StartsWith("elvera");

				// The prompt appears when the cell already holds true at mouse down and no earlier
				// prompt was accepted; Cancel forces the cell back to false.
				if (firstSelect
					&& ((bool)fgList[hi.Row, COLNAME_UPDATE])
					&& (! _warnedAboutRestart)) 
				{
					DialogResult resp = MessageBox.Show(this, "Updating ElveRa will cause it to restart.", "Updating ElveRa", MessageBoxButtons.OKCancel);
					if (resp == DialogResult.Cancel) 
					{
						fgList[hi.Row, COLNAME_UPDATE] = false;
						return;
					}
					_warnedAboutRestart = true;
				}
			}
			else if (hi.Row == 0)
			{
				// Writes the toggle value into every product row that has an installable version,
				// using the same test as fgList_BeforeEdit, then flips the toggle so the next
				// click writes the opposite.
				if (hi.Column == fgList.Cols[COLNAME_UPDATE].Index) 
				{
					for(int rowCnt = 1; rowCnt < fgList.Rows.Count; rowCnt++) 
					{
						if (fgList.Rows[rowCnt].Node.Level > 0) 
						{
							string val = (string)fgList[rowCnt, COLNAME_UPDTVER];
							if ((val != "Latest Installed") &&
								(val.IndexOf("Update") == -1) &&
								(val != "")) 
							{
								fgList[rowCnt, COLNAME_UPDATE] = _updateAllCheck;
							}
						}
					}
					_updateAllCheck = (!_updateAllCheck);
					_SetUpdateButtonStatus();
				} 

				// Same pattern for the GAC column with its own toggle; the Update button state is
				// not touched here.
				if (hi.Column == fgList.Cols[COLNAME_GAC].Index) 
				{
					for(int rowCnt = 1; rowCnt < fgList.Rows.Count; rowCnt++) 
					{
						if (fgList.Rows[rowCnt].Node.Level > 0) 
						{
							string val = (string)fgList[rowCnt, COLNAME_UPDTVER];
							if ((val != "Latest Installed") &&
								(val.IndexOf("Update") == -1) &&
								(val != "")) 
							{
								fgList[rowCnt, COLNAME_GAC] = _gacAllCheck;
							}
						}
					}
					_gacAllCheck = (!_gacAllCheck);
				} 
			}
		}

		private void fgList_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Shows a hand cursor over rows whose product has a latest build, the same rows that
			// carry the readme icon. Over the caption row the cursor is left as it was.
			C1.Win.C1FlexGrid.HitTestInfo hi = fgList.HitTest(e.X, e.Y);
			if (hi.Row < 1)
				return;
			string prefix = (string) fgList[hi.Row, COLNAME_PREFIX];
			if (prefix == null) 
			{
				fgList.Cursor = Cursors.Default;
				return;
			}
			C1Product product = UpdateEngine.ProductList[prefix];
			if (product.LatestBuild.Major > 0)
			{
				fgList.Cursor = Cursors.Hand;
				return;
			}
			fgList.Cursor = Cursors.Default;
		}
		#endregion
		#region Control Handlers
		private void miOption_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			// Options dialog; OK rebuilds the grid through Reload so changed settings take effect.
			frmOption fopt = new frmOption(this);
            _formSaver.MonitorForm(fopt);
			DialogResult resp = fopt.ShowDialog(this);
			fopt.Dispose();
			if (resp == DialogResult.OK)
			{
				Reload();
			}
			this.Select();
		}

		private void Exit_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			// Close may be cancelled while a check runs, which sets _closeReq; the form is then
			// not disposed and closes later from _EnableUI.
			Close();
			if (!_closeReq)
			{
				this.Dispose();
			}
		}

		private void miAbout_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			frmAbout fabout = new frmAbout();
			fabout.ShowDialog(this);
		}

		private void miRestore_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			Restore();
		}

		private void cmdHelp_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			// Opens the compiled help file next to the executable through the shell, or reports
			// the full path it looked for.
			string name = Path.Combine(Application.StartupPath, "ElveRa.chm");

			if (File.Exists(name))
				Process.Start(name);
			else
				MessageBox.Show("Could not find " + name + ".", "Help File Not Found");
		}
		#endregion

		#region status window and check for updates
		private void _ShowInfo(string info) 
		{
			// Writes to the first status bar panel; any failure is ignored.
			try 
			{
				sbMain.Panels[0].Text = info;
			} catch
			{}
		}

		private void _ShowConn(ConnectionEnum conn) 
		{
			// Text for the connection result in the second panel; Success includes the current
			// time in short format.
			string cText = "Unknown";
			switch (conn) 
			{
				case ConnectionEnum.Success:
					cText = "Connected: " + DateTime.Now.ToString("t");
					break;
				case ConnectionEnum.Fail :
					cText = "Connection Failed";
					break;
				case ConnectionEnum.TimeOut :
					cText = "Time Out";
					break;
				case ConnectionEnum.Abort :
					cText = "Forced Stop";
					break;
			}
			try 
			{
				sbMain.Panels[1].Text = cText;
			} catch 
			{}
		}

		private void _DisableUI() 
		{
			// Puts the UI into checking mode: the check command is relabelled Stop, and update,
			// options and restore are disabled until _EnableUI.
			_checkingUpdates = true;
			miCheck.Text = "Stop";
			miUpdate.Enabled = false;
			cmd_miOptions.Enabled = false;
			miRestore.Enabled = false;
			UpdateStatus();
		}

		private void _EnableUI() 
		{
			// Reverses _DisableUI, clears any stop request and, when a close was deferred during
			// the check, performs it now.
			miCheck.Text = "Check for Updates";
			_SetUpdateButtonStatus();
			cmd_miOptions.Enabled = true;
			miRestore.Enabled = true;
			_checkingUpdates = false;
			_ResetStop();
			if (_closeReq) 
			{
				Close();
			}
			UpdateStatus();
		}

		private void _CheckForUpdates() 
		{
			// Checks each product row whose hidden Check cell is true, which _FillGrid sets only
			// for installed products. The connection test comes first; failure, timeout or abort
			// ends the check with the UI re-enabled.
			_DisableUI();

			ConnectionEnum conn = _CheckConnect();

			if ((conn == ConnectionEnum.Fail) || (conn == ConnectionEnum.TimeOut)) 
			{
				MessageBox.Show(this, "Unable To Connect to Web Service.  Please Check Network Connection", "Unable to Connect", MessageBoxButtons.OK);
				_ShowInfo("Last Update Check: Failed");
				_EnableUI();
				return;
			}

			if (conn == ConnectionEnum.Abort) 
			{
				_ShowInfo("Forced Stop!");
				_EnableUI();
				return;
			}

			// Refreshes the GAC cache once before the loop so later GAC lookups see the current
			// state.
			UpdateEngine.GacEngine.RefreshCache();

			// loop thru all the products
			for (int row = 1; row < fgList.Rows.Count; row++) 
			{
				// A dot is appended for every row as progress; for checked rows it is replaced
				// straight away by the product name message.
				sbMain.Panels[0].Text = sbMain.Panels[0].Text + ".";
				if ((fgList.Rows[row].Node.Level > 0) &&
					((bool) fgList[row, COLNAME_CHECK])) 
				{
					string prefix = (string) fgList[row, COLNAME_PREFIX];
					C1Product product = UpdateEngine.ProductList[prefix];
					_ShowInfo("Checking Update for: " + product.Name);
					UpdateEngine.CheckForUpdate(product);
					if (product.LatestBuild.Major > 0) 
					{
						fgList.SetCellImage(row, fgList.Cols[COLNAME_INFO].Index, _infoIcon);
					} 
					else 
					{
						fgList.SetCellImage(row, fgList.Cols[COLNAME_INFO].Index, null);
					}
					// Same row treatment as _FillGrid: updatable rows get the available version
					// and the bold style, rows with the newest build show Latest Installed.
					if (product.Updatable) 
					{
						fgList.Cols[COLNAME_UPDATE].AllowEditing = true;
						fgList.Cols[COLNAME_GAC].AllowEditing = true;

						fgList[row, COLNAME_GAC] = product.Gac;
						fgList[row, COLNAME_UPDTVER] = _GetVersionFromUrl(product.UpdateUrl);
						fgList[row, COLNAME_UPDATE] = false;
						C1.Win.C1FlexGrid.CellRange cr = fgList.GetCellRange(row, 0, row, fgList.Cols.Count - 1);
						cr.Style = fgList.Styles["Updatable"];
					} 
					else if (product.LatestInstalled) 
					{
						fgList[row, COLNAME_UPDTVER] = "Latest Installed";
						C1.Win.C1FlexGrid.CellRange cr = fgList.GetCellRange(row, 0, row, fgList.Cols.Count - 1);
						cr.Style = fgList.Styles["Latest"];
					}

					// The stop flag is tested after each checked product, so a stop takes effect
					// between products.
					if (UpdateEngine._forceStop)
					{
						break;
					}
				}
			}
			if (UpdateEngine._forceStop)
			{
				_ShowInfo("Forced Stop");
			} 
			else 
			{
				_ShowInfo("Last Update Check: " + DateTime.Now.ToString("g"));
			}
			_SetUpdateButtonStatus();
			_UpdateGacWarning();
			fgList.Refresh();
			_EnableUI();
		}

		private void _ForceStop() 
		{
			// Sets both stop flags: the form's flag ends the connection wait loops, the engine's
			// flag ends the product loop in _CheckForUpdates.
			UpdateEngine._forceStop = true;
			_forceStop = true;
		}

		private void _ResetStop() 
		{
			UpdateEngine._forceStop = false;
			_forceStop = false;
		}

		private void miCheck_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			CheckUpdates();
		}
		#endregion

		#region update components
		private void miUpdate_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			UpdateComponents();
		}
		#endregion

		#region public routines
		public void Reload() 
		{
			// Public entry point that refreshes the engine and rebuilds every grid row below the
			// caption.
			_RefreshList();
		}
		#endregion

		#region private code

		#region Properties

		// This will open a new UpdateEngine if one isn't already open
		public UpdateEngine UpdateEngine 
		{
			get 
			{
				// If construction throws, the error is logged and null is returned; the next
				// access tries again.
				if (_updateEngine == null) 
				{
					try 
					{
						_updateEngine = new UpdateEngine();
					} 
					catch (Exception ex) 
					{
						_writeErrorLog("[Update Engine Error] " + ex.Message);
					}
				}
				return _updateEngine;
			}
		}

		/// <summary>
		/// Whether products that are not installed are listed too; read by _FillGrid and persisted
		/// as the [view] line of options.cfg.
		/// </summary>
		public bool ViewAll 
		{
			get { return _viewAll; }
			set	{ _viewAll = value; }
		}
		#endregion

		#region C1TopicBar
		private void _PopulateTopicBar()
		{	
			// Builds the four pages in the order of the C_*_PAGE constants and their links in the
			// order of the link index constants. Each action link carries a TopicLinkClick
			// delegate that _topicBar_LinkClick invokes.
			_topicBar = new C1TopicBar(_topicImageList);
			_topicBar.Parent = _panelTopic;
			_topicBar.Dock = DockStyle.Fill;

			// tabs
			_topicBar.Pages.Add(new C1TopicPage("Studio Live Tasks", "", 0, _topicLinkImages, false, 100));
			_topicBar.Pages.Add(new C1TopicPage("Studio Tasks", "", -1, _topicLinkImages, false, 101));
			_topicBar.Pages.Add(new C1TopicPage("Product Tasks", "", -1, _topicLinkImages, false, 102));
			_topicBar.Pages.Add(new C1TopicPage("Details", "", -1, _topicLinkImages, false, 103));

			// page 0: tasks
			_topicBar.Pages[C_LIVE_PAGE].Links.Add(new C1TopicLink("Check For Updates", "Check For Updates", 0, new TopicLinkClick(CheckUpdates)));
			_topicBar.Pages[C_LIVE_PAGE].Links.Add(new C1TopicLink("Update Components", "Update Components", 1,  new TopicLinkClick(UpdateComponents)));
			_topicBar.Pages[C_LIVE_PAGE].Links.Add(new C1TopicLink("Restore", "Restore", 2,  new TopicLinkClick(Restore)));
			_topicBar.Pages[C_LIVE_PAGE].Links.Add(new C1TopicLink("Update license", "Search and update license.licx files", 7, new TopicLinkClick(UpdateLicense)));
			_topicBar.Pages[C_LIVE_PAGE].SpecialStyle = true;

			// page 1: tasks
			_topicBar.Pages[C_STUDIO_PAGE].Links.Add(new C1TopicLink("Update All", "Update All", 1,  new TopicLinkClick(StudioUpdate)));
			_topicBar.Pages[C_STUDIO_PAGE].Links.Add(new C1TopicLink("Install All to the GAC", "Install All in the GAC", 4,  new TopicLinkClick(StudioInstallGac)));

			// page 2: tasks
			_topicBar.Pages[C_PRODUCT_PAGE].Links.Add(new C1TopicLink("Update", "Update", 6,  new TopicLinkClick(ProductUpdate)));
			_topicBar.Pages[C_PRODUCT_PAGE].Links.Add(new C1TopicLink("Install to the GAC", "Install in the GAC", 4,  new TopicLinkClick(ProductInstallGac)));

			// page 3: text
			_topicBar.Pages[C_DETAILS_PAGE].Links.Add(new C1TopicLink());
			_topicBar.Pages[C_DETAILS_PAGE].Links.Add(new C1TopicLink());
			_topicBar.Pages[C_DETAILS_PAGE].Links.Add(new C1TopicLink());
			_topicBar.Pages[C_DETAILS_PAGE].Links.Add(new C1TopicLink());
			
			foreach (C1TopicLink link in _topicBar.Pages[C_DETAILS_PAGE].Links)
			{
				link.IsCommand = false;
			}

			// The handler is attached only once because this method runs once, during load.
			_topicBar.LinkClick += new C1TopicBarClickEventHandler(_topicBar_LinkClick);
		}
		#endregion

		private void _InitGrid() 
		{
			// set # of cols
			fgList.Clear(C1.Win.C1FlexGrid.ClearFlags.All);
			// Row 0 stays as the caption row; product and studio rows start at 1.
			fgList.Rows.Count = 1;
			fgList.Cols.Count = 9;
			fgList.Cols.Fixed = 0;

			fgList.ExtendLastCol = false;

			// init columns
			fgList.Cols[COLINDEX_NAME].Name = COLNAME_NAME;
			fgList.Cols[COLINDEX_NAME].Caption = "Component";
			fgList.Cols[COLINDEX_NAME].Visible = true;
			fgList.Cols[COLINDEX_NAME].AllowEditing = false;

			fgList.Cols[COLINDEX_PREFIX].Name = COLNAME_PREFIX;
			fgList.Cols[COLINDEX_PREFIX].Caption = "Prefix";
			fgList.Cols[COLINDEX_PREFIX].Visible = false;
			fgList.Cols[COLINDEX_PREFIX].AllowEditing = false;

			fgList.Cols[COLINDEX_FILEVER].Name = COLNAME_FILEVER;
			fgList.Cols[COLINDEX_FILEVER].Caption = "Installed Version";
			fgList.Cols[COLINDEX_FILEVER].Visible = true;
			fgList.Cols[COLINDEX_FILEVER].AllowEditing = false;

			fgList.Cols[COLINDEX_CHECK].Name = COLNAME_CHECK;
			fgList.Cols[COLINDEX_CHECK].Caption = "Check for Update";
			fgList.Cols[COLINDEX_CHECK].Visible = false;
			
			fgList.Cols[COLINDEX_UPDTVER].Name = COLNAME_UPDTVER;
			fgList.Cols[COLINDEX_UPDTVER].Caption = "Available Version";
			fgList.Cols[COLINDEX_UPDTVER].Visible = true;
			fgList.Cols[COLINDEX_UPDTVER].AllowEditing = false;

			fgList.Cols[COLINDEX_UPDATE].Name = COLNAME_UPDATE;
			fgList.Cols[COLINDEX_UPDATE].Caption = "Update";
			fgList.Cols[COLINDEX_UPDATE].Visible = true;

			fgList.Cols[COLINDEX_GAC].Name = COLNAME_GAC;
			fgList.Cols[COLINDEX_GAC].Caption = "GAC";
			fgList.Cols[COLINDEX_GAC].Visible = true;

			fgList.Cols[COLINDEX_INSTALLED].Name = COLNAME_INSTALLED;
			fgList.Cols[COLINDEX_INSTALLED].Visible = false;

			fgList.Cols[COLINDEX_INFO].Name = COLNAME_INFO;
			fgList.Cols[COLINDEX_INFO].Caption = "Latest Readme";
			fgList.Cols[COLINDEX_INFO].Visible = true;

			// setup checkboxes
			fgList.Cols[COLNAME_UPDATE].DataType = Type.GetType("System.Boolean");
			fgList.Cols[COLNAME_CHECK].DataType = Type.GetType("System.Boolean");
			fgList.Cols[COLNAME_INSTALLED].DataType = Type.GetType("System.Boolean");
			fgList.Cols[COLNAME_GAC].DataType = Type.GetType("System.Boolean");
			fgList.Cols[COLNAME_INFO].AllowEditing = false;
			fgList.Cols[COLNAME_UPDTVER].AllowEditing = false;

			fgList.Cols[COLNAME_INFO].ImageAlign = ImageAlignEnum.CenterCenter;

			fgList.AllowResizing = AllowResizingEnum.None;

			// Tree lines are drawn in the name column; studio rows are level 0 and product rows
			// level 1.
			fgList.Tree.Column = 0;
			fgList.Tree.Style = TreeStyleFlags.Lines | TreeStyleFlags.Symbols;

			// init styles
			fgList.Styles.Normal.Border.Style = BorderStyleEnum.None;
			fgList.Styles.Normal.TextAlign = TextAlignEnum.LeftCenter;
			fgList.Styles.Normal.WordWrap = false;
			fgList.Styles.Highlight.Border.Direction = BorderDirEnum.Horizontal;
			fgList.Styles.Highlight.Border.Style = BorderStyleEnum.None;

			CellStyle style;
			// Named styles used elsewhere: NA for products that are not installed, Latest,
			// Updated, GacWarn for the GAC cell warning, and Updatable for rows with a newer
			// build.
			style = fgList.Styles.Add("NA");
			style.ForeColor = SystemColors.InactiveCaption;

			style = fgList.Styles.Add("Latest");
			style.Font = new Font("Tahoma", 8.25f, FontStyle.Italic);
			style.ForeColor = Color.Black;
			style.BackColor = Color.White;

			style = fgList.Styles.Add("myNorm");
			style.Font = new Font("Tahoma", 8.25f, FontStyle.Regular);
			style.ForeColor = Color.Black;
			style.BackColor = Color.White;

			style = fgList.Styles.Add("Updated");
			style.ForeColor = SystemColors.HighlightText;
			style.BackColor = SystemColors.Highlight;

			style = fgList.Styles.Add("GacWarn");
			style.BackColor = Color.DarkRed;

			style = fgList.Styles.Add("Updatable");
			style.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);

			style.ForeColor = Color.Black;
			
			fgList.Styles["Focus"].Border.Width = 0;
			fgList.Styles.Fixed.TextEffect = TextEffectEnum.Flat;
			fgList.Styles.Fixed.TextAlign = TextAlignEnum.CenterCenter;
			fgList.Styles.Fixed.WordWrap = true;


			// Studio header rows take the style whose name equals product.Studio in _FillGrid, so
			// these names are matched against the studio prefixes in the product list.
			style = fgList.Styles.Add("c1StudioNet");
			style.BackColor = Color.FromArgb(1, 97, 31);
			style.ForeColor = Color.White;
			style.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);

			style = fgList.Styles.Add("c1StudioNet20");
			style.BackColor = Color.FromArgb(1, 97, 31);
			style.ForeColor = Color.White;
			style.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);

			style = fgList.Styles.Add("c1StudioASP");
			style.BackColor = Color.FromArgb(194, 1, 1);
			style.ForeColor = Color.White;
			style.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);

			style = fgList.Styles.Add("c1StudioASP20");
			style.BackColor = Color.FromArgb(194, 1, 1);
			style.ForeColor = Color.White;
			style.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);

			style = fgList.Styles.Add("c1StudioMobile");
			style.BackColor = Color.FromArgb(221, 179, 0);
			style.ForeColor = Color.White;
			style.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);

			style = fgList.Styles.Add("c1StudioMobile20");
			style.BackColor = Color.FromArgb(221, 179, 0);
			style.ForeColor = Color.White;
			style.Font = new Font("Tahoma", 8.25f, FontStyle.Bold);

			fgList.Cols[COLNAME_FILEVER].TextAlign = TextAlignEnum.CenterCenter;
			fgList.Cols[COLNAME_UPDTVER].TextAlign = TextAlignEnum.CenterCenter;

			fgList.AutoSizeRow(0);

			// These five widths add up to the 350 pixels _LayoutList subtracts when sizing the
			// name column.
			fgList.Cols[COLNAME_FILEVER].Width = 100;
			fgList.Cols[COLNAME_UPDTVER].Width = 105;
			fgList.Cols[COLNAME_UPDATE].Width = 45;
			fgList.Cols[COLNAME_INFO].Width = 55;
			fgList.Cols[COLNAME_GAC].Width = 45;

			fgList.Cols[COLNAME_FILEVER].AllowResizing = false;
			fgList.Cols[COLNAME_CHECK].AllowResizing = false;
			fgList.Cols[COLNAME_UPDTVER].AllowResizing = false;
			fgList.Cols[COLNAME_UPDATE].AllowResizing = false;
			fgList.Cols[COLNAME_INFO].AllowResizing = false;
			fgList.Cols[COLNAME_GAC].AllowResizing = false;

			_infoIcon = _GetInfoIcon();
		}

		/// <summary>
		/// Products must come grouped by studio, because a header row is added whenever
		/// product.Studio differs from the previous product's. Studio entries themselves and
		/// ElveRa products never get a row.
		/// </summary>
		private void _FillGrid() 
		{
			// row is the next grid row to fill; studio holds the studio of the last header added,
			// so the first product always triggers a header.
			int row = 1;
			string studio = "";

			if (UpdateEngine.ProductList != null) 
			{

				// Refreshes product data before any row is built.
				UpdateEngine.Refresh();
				foreach (C1Product product in UpdateEngine.ProductList) 
				{
					if (product.Installed || ViewAll) 
					{
						if (product.Studio.ToLower() != "studios" 
							&& (! product.Prefix.ToLower().StartsWith("elvera")))
						{
							// Example: products A and B in one studio and C in another give rows 1
							// header, 2 A, 3 B, 4 header, 5 C.
							if (product.Studio != studio) 
							{
								fgList.Rows.Add();
								fgList.Rows[row].IsNode = true;
								fgList.Rows[row].Node.Level = 0;
								fgList[row, COLNAME_NAME] = this.UpdateEngine.ProductList[product.Studio].Name;
								fgList[row, COLNAME_PREFIX] = this.UpdateEngine.ProductList[product.Studio].Prefix;

								fgList.Rows[row].Style = fgList.Styles[product.Studio];

								studio = product.Studio;
								row++;
							}
						
							fgList.Rows.Add();
							fgList.Rows[row].IsNode = true;
							fgList.Rows[row].Node.Level = 1;

							fgList[row, COLNAME_NAME] = product.Name;
							fgList[row, COLNAME_PREFIX] = product.Prefix;
							if (product.LatestBuild.Major > 0) 
							{
								fgList.SetCellImage(row, fgList.Cols[COLNAME_INFO].Index, _infoIcon);
							} 
							else 
							{
								fgList.SetCellImage(row, fgList.Cols[COLNAME_INFO].Index, null);
							}

							// An empty InstDir marks the product as not installed: the row is
							// greyed with NA, shows Not Installed, and its Check cell stays false
							// so update checks skip it.
							if (product.InstDir != "") 
							{
								fgList[row, COLNAME_INSTALLED] = true;
								fgList[row, COLNAME_FILEVER] = product.Build.toVerString();
								fgList[row, COLNAME_CHECK] = true;
								fgList.Rows[row].AllowEditing = true;
							} 
							else 
							{
								fgList[row, COLNAME_INSTALLED] = false;
								fgList[row, COLNAME_FILEVER] = "Not Installed";
								C1.Win.C1FlexGrid.CellRange cr = fgList.GetCellRange(row, 0, row, fgList.Cols.Count - 1);
								cr.Style = fgList.Styles["NA"];
								fgList[row, COLNAME_CHECK] = false;
							}
							
							fgList[row, COLNAME_UPDATE] = false;
							if ((product.UpdateUrl != null) && (product.UpdateUrl != "")) 
							{
								fgList[row, COLNAME_UPDTVER] = this._GetVersionFromUrl(product.UpdateUrl);
							} 
							else 
							{
								fgList[row, COLNAME_UPDTVER] = "";
							}
							fgList[row, COLNAME_GAC] = product.Gac;
							// Later branches overwrite earlier ones: Updatable sets the bold
							// style, otherwise Latest Installed; a recorded UpdateDate then
							// replaces both with the Updated style and an "Update: " marker, which
							// also locks the row's boxes in fgList_BeforeEdit.
							if (product.Updatable) 
							{
								fgList.Cols[COLNAME_UPDATE].AllowEditing = true;
								fgList.Cols[COLNAME_GAC].AllowEditing = true;

								fgList[row, COLNAME_GAC] = product.Gac;
								fgList[row, COLNAME_UPDTVER] = this._GetVersionFromUrl(product.UpdateUrl);
								fgList[row, COLNAME_UPDATE] = false;
								C1.Win.C1FlexGrid.CellRange cr = fgList.GetCellRange(row, 0, row, fgList.Cols.Count - 1);
								cr.Style = fgList.Styles["Updatable"];
							} 
							else if (product.LatestInstalled) 
							{
								fgList[row, COLNAME_UPDTVER] = "Latest Installed";
								C1.Win.C1FlexGrid.CellRange cr = fgList.GetCellRange(row, 0, row, fgList.Cols.Count - 1);
								cr.Style = fgList.Styles["Latest"];
							}

							if (product.UpdateDate != "") 
							{
								fgList[row, COLNAME_UPDATE] = false;
								fgList[row, COLNAME_FILEVER] = product.Build.toVerString();
								fgList[row, COLNAME_UPDTVER] = "Update: " + product.UpdateDate;
								C1.Win.C1FlexGrid.CellRange cr = fgList.GetCellRange(row, 0, row, fgList.Cols.Count - 1);
								cr.Style = fgList.Styles["Updated"];
							}
							row++;
						}
					}
				}

				// With a caption row, one studio row and at least one product, the first product
				// at row 2 is selected.
				if (fgList.Rows.Count >= 3)
				{
					fgList.Row = 2;
				}
			}
		}

		private void _RefreshList() 
		{
			UpdateEngine.Refresh();
			// Keeps the caption row and removes the rest before refilling.
			fgList.Rows.RemoveRange(1,fgList.Rows.Count - 1);
			_FillGrid();
		}


		private System.Drawing.Image _GetInfoIcon() 
		{
			// Loads the icon from a resource assembly in the startup folder; a missing file throws
			// from here up into _InitGrid.
			Assembly r = Assembly.LoadFrom(Path.Combine(Application.StartupPath, "elveRaResource.2.dll"));
			ResourceManager resources = new ResourceManager("ElveRaResource.ElveRa", r);
			return (System.Drawing.Image)resources.GetObject(COLNAME_INFO);
		}

		// opens a readme for a specifed product from the grid
		private void _OpenReadMe(string prefix) 
		{
			// An owned form whose Name equals the prefix is brought to the front instead of
			// opening a second one; a new readme opens only for products with a latest build.
			bool open = false;
			foreach (Form form in this.OwnedForms) 
			{
				if (form.Name == prefix) 
				{
					open = true;
					form.Focus();
					break;
				}
			}
			if (!open) 
			{
				C1Product prod = UpdateEngine.ProductList[prefix];
				if ((prod != null) && (prod.LatestBuild.Major > 0)) 
				{
					frmReadme details = new frmReadme(this, prod);
					_formSaver.MonitorForm(details);
					details.Show();
				}
			}
		}

		/// <summary>
		/// Returns without a message when stopped or when no elvera2 product is known.
		/// CheckForUpdate's -1 is treated as an error and 1 as a newer build; any other value ends
		/// quietly.
		/// </summary>
		private void _UpdateLive(Splash sscreen) 
		{
			ConnectionEnum conn = _CheckInitConnect();

			if ((conn == ConnectionEnum.Fail) || (conn == ConnectionEnum.TimeOut)) 
			{
				MessageBox.Show("Unable to connect to Web Service.  Please check network connection", "Connection Failed");
				return;
			}

			if (conn == ConnectionEnum.Abort) 
			{
				return;
			}
			// The updater's own entry is looked up under a fixed prefix; without it the self-check
			// ends quietly.
			C1Product product = UpdateEngine.ProductList["elvera2"];
			if (product == null) 
			{
				return;
			}
			int retVal = UpdateEngine.CheckForUpdate(product);
			if (retVal == -1) 
			{
				MessageBox.Show("Error Downloading update.  Please contact VelteNor.", "Update Failed");
				return;
			}
			if (retVal == 1) 
			{
				frmLiveUp fraLiveUp = new frmLiveUp();
				DialogResult resp = fraLiveUp.ShowDialog(sscreen);
				if (resp == DialogResult.OK) 
				{
					sscreen.AddLoadEvent("Downloading ElveRa Updates...");
					Application.DoEvents();
					bool worked = UpdateEngine.UpdateElveRa(product, false);
					if (worked) 
					{
						// After a successful download the helper program from the luu folder is
						// started, and this form closes and disposes itself; frmMain_Load sees
						// IsDisposed and stops.
						Process luu = new Process();
						luu.StartInfo.FileName = UpdateEngine.GetLuuPath() + "luu.2.exe";
						luu.StartInfo.UseShellExecute = true;
						luu.Start();
						Close();
						this.Dispose();
						return;
					} 
					else 
					{
						MessageBox.Show(this, "Error Downloading and Unzipping ElveRa files", "Update Error", MessageBoxButtons.OK);
					}
				}
			}
			return;
		}

		private string _GetVersionFromUrl(string path) 
		{
			// Takes the text after the last underscore of the file name, without extension.
			// Example: "/files/grid_2_1_5.zip" becomes "/grid_2_1_5.zip", then "/grid_2_1_5", then
			// "5". The path needs a slash and a later dot or Substring throws; with no underscore
			// the whole "/name" is returned.
			string file = path.Substring(path.LastIndexOf("/"));
			file = file.Substring(0, file.LastIndexOf("."));
			int last = file.LastIndexOf("_");
			string ret = file.Substring(last + 1);
			ret = ret.Replace("_",".");
			return ret;
		}

		private void _UpdateGacWarning() 
		{
			// Flags product rows whose GAC box is unchecked while the main file is already in the
			// GAC: the GAC cell turns dark red and the label appears. Other rows get the file
			// version cell's style back, so their GAC cell matches the row.
			lblGacWarn.Visible = false;
			this.UpdateEngine.GacEngine.RefreshCache();
			for (int row = 1; row < fgList.Rows.Count; row++) 
			{
				if (fgList.Rows[row].Node.Level > 0) 
				{
					C1Product prod = this.UpdateEngine.ProductList[(string)fgList[row, COLNAME_PREFIX]];
					bool inGac = this.UpdateEngine.GacEngine.FindInGac(prod.MainFile);
					if ((! (bool)fgList[row, COLNAME_GAC]) && (inGac != false)) 
					{
						lblGacWarn.Visible = true;
						lblGacWarn.Text = "Assemblies already registered in the GAC should be updated in the GAC.";
						fgList.SetCellStyle(row, fgList.Cols[COLNAME_GAC].Index, fgList.Styles["GacWarn"]);
					} 
					else 
					{
						fgList.SetCellStyle(row, fgList.Cols[COLNAME_GAC].Index, fgList.GetCellStyle(row, COLINDEX_FILEVER));
					}
				}
			}
		}

		private void _SetUpdateButtonStatus() 
		{
			// Enables Update Components when any product row is both ticked for update and
			// installed; a ticked row for a product that is not installed does not count.
			miUpdate.Enabled = false;
			for (int row = 1; row < fgList.Rows.Count; row ++) 
			{
				if (fgList.Rows[row].Node.Level > 0) 
				{
					bool upd = (bool)fgList[row, COLNAME_UPDATE];
					bool inst = (bool) fgList[row, COLNAME_INSTALLED];
					if (upd) 
					{
						if (inst) 
						{
							miUpdate.Enabled = true;
						}
					}
				}
			}
		}

		private ConnectionEnum _CheckInitConnect() 
		{
			// Starts the initial check call asynchronously and polls every 100 ms while pumping
			// messages, so the splash and the Stop command stay responsive. elapsed holds whole
			// seconds, and the loop gives up once it passes 120. Exceptions are swallowed and
			// count as not connected.
			LorvoVik.Spyder.UpdateService updateService = new LorvoVik.Spyder.UpdateService();
			updateService.Proxy = WebRequest.DefaultWebProxy;
			ConnectionEnum conn = ConnectionEnum.Success;
			bool isConnected = false;
			string connString = "...";
			try 
			{
				DateTime start = DateTime.Now;
				IAsyncResult iar = updateService.BeginCheckInitial(null, null);
				int elapsed = 0;
				while ((!iar.IsCompleted) && (!_forceStop)) 
				{
					Thread.Sleep(100);
					Application.DoEvents();
					TimeSpan sp = DateTime.Now - start;
					if ((int)sp.TotalSeconds > elapsed) 
					{
						elapsed = (int)sp.TotalSeconds;
						if (elapsed > 120) 
						{
							conn = ConnectionEnum.TimeOut;
							break;
						}
					}
					connString = connString + ".";
					string str = string.Format("Connecting to VelteNor [{0}]", elapsed.ToString());
					str = str + connString;
					_ShowInfo(str);
				}
				if (iar.IsCompleted) 
				{
					isConnected = updateService.EndCheckInitial(iar);
				}
			} 
			catch {}
			// The stop flag takes precedence over a completed call; anything else that did not
			// return true ends as Fail.
			if (_forceStop) 
			{
				conn = ConnectionEnum.Abort;
			} 
			else if (isConnected) 
			{
				conn = ConnectionEnum.Success;
			} 
			else 
			{
				conn = ConnectionEnum.Fail;
			}
			_ShowConn(conn);
			return conn;
		}

		private ConnectionEnum _CheckConnect() 
		{
			// Same polling loop as _CheckInitConnect, against the connection check call used
			// before each manual update check.
			LorvoVik.Spyder.UpdateService updateService = new LorvoVik.Spyder.UpdateService();
			updateService.Proxy = WebRequest.DefaultWebProxy;
			ConnectionEnum conn = ConnectionEnum.Success;
			bool isConnected = false;
			string connString = "...";
			try 
			{
				DateTime start = DateTime.Now;
				IAsyncResult iar = updateService.BeginCheckConnect(null, null);
				int elapsed = 0;
				while ((!iar.IsCompleted) && (!_forceStop)) 
				{
					Thread.Sleep(100);
					Application.DoEvents();
					TimeSpan sp = DateTime.Now - start;
					if ((int)sp.TotalSeconds > elapsed) 
					{
						elapsed = (int)sp.TotalSeconds;
						if (elapsed > 120) 
						{
							conn = ConnectionEnum.TimeOut;
							break;
						}
					}
					connString = connString + ".";
					string str = string.Format("Connecting to VelteNor [{0}]", elapsed.ToString());
					str = str + connString;
					_ShowInfo(str);
				}
				if (iar.IsCompleted) 
				{
					isConnected = updateService.EndCheckConnect(iar);
				}
			} 
			catch {}
			if (_forceStop) 
			{
				conn = ConnectionEnum.Abort;
			} 
			else if (isConnected) 
			{
				conn = ConnectionEnum.Success;
			} 
			else 
			{
				conn = ConnectionEnum.Fail;
			}
			_ShowConn(conn);
			return conn;
		}

		private void _writeErrorLog(string Message) 
		{
			// Appends one timestamped line to log.txt in the startup folder, opening and closing
			// the file each time. The hh pattern is the 12-hour clock, so 13:05 prints as 01.
			StreamWriter w = new StreamWriter(Path.Combine(Application.StartupPath, "log.txt"), true);
			w.WriteLine(DateTime.Now.ToString("yyyyMMdd hhmmss") + ": " + Message);
			w.Close();
		}

		private void _LoadOptions() 
		{
			// Reads options.cfg line by line. Lines between [Locations] and [#Locations] become
			// user paths, lines between [forms] and [#forms] go to the form position saver, and a
			// [view] line outside those sections turns on ViewAll. Blank section lines are
			// skipped; a missing file leaves the defaults.
			_viewAll = false;
			ArrayList paths = UpdateEngine.UserPaths;
			paths.Clear();
			bool readingLocations = false;
			bool readingForms = false;
			string fileName = Path.Combine(Application.StartupPath, "options.cfg");
			if (File.Exists(fileName)) 
			{
				string line;
				StreamReader reader = new StreamReader(fileName);
				while ((line = reader.ReadLine()) != null) 
				{
					if (line == "[Locations]") 
					{
						readingLocations = true;
						readingForms = false;
					}
					else if (line == "[#Locations]") 
					{
						readingLocations = false;
						readingForms = false;
					}
					else if (line == "[forms]") 
					{
						readingLocations = false;
						readingForms = true;
					}
					else if (line == "[#forms]") 
					{
						readingLocations = false;
						readingForms = false;
					}
					else if (readingLocations) 
					{
						line = line.Trim();
						if (line.Length > 0) 
						{
							paths.Add(line);
						}
					}
					else if (readingForms) 
					{
						line = line.Trim();
						if (line.Length > 0) 
						{
							_formSaver.AddSavedData(line);
						}
					}
					else if (line == "[view]") 
					{
						ViewAll = true;
					}
				}
				reader.Close();
			}
		}

		private void _SaveOptions() 
		{
			ArrayList paths = UpdateEngine.UserPaths;
			string fileName = Path.Combine(Application.StartupPath, "options.cfg");
			// Overwrites options.cfg in ASCII with the paths section and the optional [view] line,
			// then hands the writer to the form saver for its own data.
			StreamWriter writer = new StreamWriter(fileName, false, System.Text.Encoding.ASCII);
			writer.WriteLine("[Locations]");
			for (int i = 0; i < paths.Count; i++) 
			{
				string path = paths[i] as string;
				writer.WriteLine(path);
			}
			writer.WriteLine("[#Locations]");
			if (ViewAll)
			{
				writer.WriteLine("[view]");
			}
			_formSaver.SaveData(writer);
			writer.Close();
		}

		private void _RemoveGacDependencies() 
		{
			// Removes each of the three libraries from the GAC when present and records which were
			// removed. The version string comes from UpdateEngine.VSVersion; if reading it throws,
			// an empty string is used after logging.
			_gacCommand = false;
			_gacFlex = false;
			_gacZip = false;
			string gacPath = "";
			try 
			{
				gacPath = this.UpdateEngine.VSVersion;
			}
			catch (Exception ex) 
			{
				_writeErrorLog("[VSPathAndVersion Error] " + ex.Message);
			}
			GACEngine gac = new GACEngine();
			gac.RefreshCache();
			if (gac.FindInGac("C1.Win.C1Command.2.dll")) 
			{
				gac.Remove("C1.Win.C1Command.2.dll", gacPath);
				_gacCommand = true;
			}
			if (gac.FindInGac("C1.Win.C1FlexGrid.2.dll")) 
			{
				gac.Remove("C1.Win.C1FlexGrid.2.dll", gacPath);
				_gacFlex = true;
			}
			if (gac.FindInGac("C1.C1Zip.2.dll")) 
			{
				gac.Remove("C1.C1Zip.2.dll", gacPath);
				_gacZip = true;
			}
			gac = null;
		}

		private void _RestoreGacDependencies() 
		{
			// Reinstalls each library removed at construction from its product's install folder,
			// bin subfolder plus main file name. A product missing from ProductList is skipped, so
			// this depends on Populate having run first.
			string gacPath = "";
			try 
			{
				gacPath = this.UpdateEngine.VSVersion;
			}
			catch (Exception ex) 
			{
				_writeErrorLog("[VSPathAndVersion Error] " + ex.Message);
			}
			GACEngine gac = new GACEngine();
			if (_gacCommand) 
			{
				C1Product product = UpdateEngine.ProductList["c1command2"];
				if (product != null) 
				{
					GACEngine.Install(product.InstDir + "\\bin\\" + product.MainFile, gacPath);
				}
			}
			if (_gacFlex) 
			{
				C1Product product = UpdateEngine.ProductList["c1flexgrid2"];
				if (product != null) 
				{
					GACEngine.Install(product.InstDir + "\\bin\\" + product.MainFile, gacPath);
				}
			}
			if (_gacZip) 
			{
				C1Product product = UpdateEngine.ProductList["c1zip2"];
				if (product != null) 
				{
					GACEngine.Install(product.InstDir + "\\bin\\" + product.MainFile, gacPath);
				}
			}
		}
		#endregion

		private void UpdateStatus()
		{
			// Central refresh of the topic bar: it recomputes the Update button, then copies its
			// enabled state and the check command's text (Check for Updates or Stop) onto the
			// first page. Studio and product pages follow the selection, and the product page is
			// hidden when only a studio is selected.
			_SetUpdateButtonStatus();

			_topicBar.Pages[C_LIVE_PAGE].Links[C_LIVE_UPDATE].Enabled = miUpdate.Enabled;
			_topicBar.Pages[C_LIVE_PAGE].Links[C_LIVE_CHECK].Text = miCheck.Text;
			
			if (_selectedStudio != null)
			{
				_topicBar.Pages[C_STUDIO_PAGE].Text = SelectedStudio.ShortName + " Tasks";
				_topicBar.Pages[C_STUDIO_PAGE].Links[C_STUDIO_UPDATE].Enabled = StudioUpdatesPresent(_selectedStudio);
				_topicBar.Pages[C_STUDIO_PAGE].Links[C_STUDIO_GAC].Enabled = StudioProductsGacNotInstalled(_selectedStudio);
			}

			if (SelectedProduct == null) 
			{
				_topicBar.Pages[C_PRODUCT_PAGE].PageVisible = false;
			} 
			else 
			{
				_topicBar.Pages[C_PRODUCT_PAGE].PageVisible = true;
				_topicBar.Pages[C_PRODUCT_PAGE].Text = SelectedProduct.ShortName + " Tasks";
				_topicBar.Pages[C_PRODUCT_PAGE].Links[C_PROD_UPDATE].Enabled = _selectedProduct.Updatable;
				_topicBar.Pages[C_PRODUCT_PAGE].Links[C_PROD_INSTALL_GAC].Enabled = _selectedProduct.Installed && !ProductInstalledInGac(_selectedProduct);	
			}

			// Details go into consecutive link slots; currentLink counts the slots used, and the
			// rest are hidden by the loop below.
			int currentLink = 0;
			if (SelectedProduct != null)
			{
				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Text = SelectedProduct.Name;
				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Visible = true;
				currentLink++;

				if (SelectedProduct.Installed)
				{
					_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Text = "Installed: " + SelectedProduct.Build.toVerString();
					_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Visible = true;
					currentLink++;

					if (SelectedProduct.LatestBuild.Major > 0)
					{
						_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Text = "Available: " + SelectedProduct.LatestBuild.toVerString();
						_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Visible = true;
						currentLink++;
					}
				}
				else
				{
					_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Text = "Not installed";
					_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Visible = true;
					currentLink++;
				}

				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Text = "Licensed to: " + this.UpdateEngine.LicenseLastQuarter(SelectedProduct);
				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Visible = true;
				currentLink++;
			}
			else if (SelectedStudio != null)
			{
				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Text = SelectedStudio.Name;
				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Visible = true;
				currentLink++;

				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Text = "Installed products: " + this.GetInstalledProducts(SelectedStudio).ToString();
				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Visible = true;
				currentLink++;

				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Text = "Total products: " + this.GetTotalProducts(SelectedStudio).ToString();
				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Visible = true;
				currentLink++;
				
				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Text = "Licensed to: " + this.UpdateEngine.LicenseLastQuarter(SelectedStudio);
				_topicBar.Pages[C_DETAILS_PAGE].Links[currentLink].Visible = true;
				currentLink++;
			}

			for (int i = currentLink; i < _topicBar.Pages[C_DETAILS_PAGE].Links.Count; i++)
			{
				_topicBar.Pages[C_DETAILS_PAGE].Links[i].Visible = false;
			}
		}

		private C1Product SelectedProduct 
		{
			get { return _selectedProduct; }
		}

		private C1Product SelectedStudio
		{
			get { return _selectedStudio; }
		}

		/// <summary>
		/// True when any product of the studio has a newer build; enables Update All on the studio
		/// page.
		/// </summary>
		private bool StudioUpdatesPresent(C1Product studio)
		{
			foreach (C1Product product in this.UpdateEngine.ProductList)
			{
				if ((product.Studio == studio.Prefix) && product.Updatable)
				{
					return true;
				}
			}

			return false;
		}

		private bool StudioProductsInstalled(C1Product studio)
		{
			foreach (C1Product product in this.UpdateEngine.ProductList)
			{
				if ((product.Studio == studio.Prefix) && product.Installed)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when any installed product of the studio is not in the GAC; enables Install All to
		/// the GAC.
		/// </summary>
		private bool StudioProductsGacNotInstalled(C1Product studio)
		{
			foreach (C1Product product in this.UpdateEngine.ProductList)
			{
				if ((product.Studio == studio.Prefix) && product.Installed && !product.Gac)
				{
					return true;
				}
			}

			return false;
		}

		private bool ProductInstalledInGac(C1Product prod)
		{
			// Reads the cached Gac flag rather than querying the GAC; RefreshProductGacInfo keeps
			// that flag current after an install.
			return prod.Gac;            
		}

		/// <summary>
		/// Counts installed products whose Studio equals the studio's prefix, for the details page.
		/// </summary>
		private int GetInstalledProducts(C1Product studio)
		{
			int count = 0;

			foreach (C1Product product in this.UpdateEngine.ProductList)
			{
				if ((product.Studio == studio.Prefix) && product.Installed)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Counts every product whose Studio equals the studio's prefix, installed or not.
		/// </summary>
		private int GetTotalProducts(C1Product studio)
		{
			int count = 0;

			foreach (C1Product product in this.UpdateEngine.ProductList)
			{
				if (product.Studio == studio.Prefix)
				{
					count++;
				}
			}
			return count;
		}

		private void fgList_OwnerDrawCell(object sender, C1.Win.C1FlexGrid.OwnerDrawCellEventArgs e)
		{

		}

		private void Restore() 
		{
			// Allows one restore window: an owned form named restore is focused instead of
			// creating another.
			bool open = false;
			if (this.OwnedForms.Length > 0) 
			{
				for (int f=0; f<OwnedForms.Length; f++) 
				{
					if (OwnedForms[f].Name == "restore") { open = true; OwnedForms[f].Focus(); }
				}
			}
			if (!open) 
			{
				frmRestore restore = new frmRestore(this);
				_formSaver.MonitorForm(restore);
				restore.Name = "restore";
				restore.Show();
			}
		}

		private void UpdateComponents()
		{
			// Menu and Update Components link: processes only rows ticked in the Update column.
			UpdateComponents(false, false);
		}

		private void UpdateLicense()
		{
			// Shows the licence file dialog modally inside an EnableThemingInScope block and
			// disposes it before the block ends.
			using (EnableThemingInScope scope = new EnableThemingInScope(true))
			{
				frmLicxStripper fsetLic = new frmLicxStripper();
                fsetLic.ShowDialog(this);
				fsetLic.Dispose();
			}
		}

		/// <summary>
		/// Decides whether a task link picks a row: in product mode only the selected product when
		/// updatable, in studio mode every updatable product of the selected studio, otherwise
		/// none.
		/// </summary>
		private bool GetNeedUpdate(string prefix, bool selStudio, bool selProduct)
		{
			C1Product product = this.UpdateEngine.ProductList[prefix];

			if (selProduct)
			{
				return (product == this._selectedProduct) && product.Updatable;
			}
			else if (selStudio)
			{
				return (product.Studio == this._selectedStudio.Prefix) && product.Updatable;
			}
			else
			{
				return false;
			}
		}

		private void UpdateComponents(bool selStudio, bool selProduct) 
		{
			// Processes product rows picked by a task link or ticked in the Update column. Each
			// one has its subscription checked, is updated by the engine with progress in
			// frmStatus and details in a per-run log in the backup folder, and its row is
			// rewritten as Updated or Update Failed.
			frmStatus fmStat = new frmStatus();
			_formSaver.MonitorForm(fmStat);
			fmStat.ProductMax = fgList.Rows.Count;
			DateTime dt = DateTime.Now;
			string backupPath = this.UpdateEngine.GetBackupPath();

			// Date and time parts are not zero-padded, so at 9:05 the time part is "95".
			string logFilePath = backupPath + "log " + dt.Year.ToString() + "-" + 
				dt.Month.ToString() + "-" + dt.Day.ToString() + " " + dt.Hour.ToString() + 
				dt.Minute.ToString() + ".txt";
			StreamWriter log = new StreamWriter(logFilePath, false, System.Text.Encoding.ASCII);
			log.WriteLine("Log File Created " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
			int cntToUpdate = 0;

			for (int row = 1; row < fgList.Rows.Count; row++) 
			{
				// The progress maximum is Rows.Count, and row + 1 reaches it on the last row.
				fmStat.ProductVal = row + 1;

				if (fgList.Rows[row].Node.Level > 0) 
				{
					// A row is processed when the studio or product task chose it, or when its
					// Update box is ticked. On the ticked path, prefixes starting with elvera
					// are skipped.
					if (   ((selStudio || selProduct) && this.GetNeedUpdate((string)fgList[row, COLNAME_PREFIX], selStudio, selProduct)) 
						|| (((bool)fgList[row, COLNAME_UPDATE]) 
					        && (! ((string)fgList[row, COLNAME_PREFIX]).ToLower().StartsWith("elvera")))) 
					{
						cntToUpdate++;

						bool success = true;

						C1Product product = this.UpdateEngine.ProductList[(string) fgList[row, COLNAME_PREFIX]];

						if (!product.Prefix.ToLower().StartsWith("elvera")) 
						{
							// Any reply but current needs a new download address: nosub asks for
							// the latest build, any other reply is passed on as the quarter to
							// request. A service error marks the product failed without calling
							// UpdateComponent.
							string newProd = this.UpdateEngine.CheckSubscription(product);
							if (newProd != "current")
							{
								frmNoLic fnoLic = new frmNoLic();
								fnoLic.label2.Text = product.Name;
								if (newProd == "nosub") 
								{
									fnoLic.NoSub = true;
								}
								fnoLic.ShowDialog(this);
								string update = fnoLic.latest;
								fnoLic.Close();
								LorvoVik.Spyder.UpdateService updateService = new LorvoVik.Spyder.UpdateService();
								updateService.Proxy = WebRequest.DefaultWebProxy;
								try 
								{				
									if (newProd == "nosub") 
									{
										product.UpdateUrl = updateService.getLatest(product.Prefix);
									} 
									else 
									{
										product.UpdateUrl = updateService.getLatestQuarter(product.Prefix, newProd);
									}
								} 
								catch 
								{
									success = false;
								}
							}

						}

						// The status window appears only once the first product is actually being
						// processed.
						if (! fmStat.Visible)
						{
							fmStat.Show();
						}
						fmStat.SetProductText("Updating " + product.Name);

						log.WriteLine();

						log.WriteLine("Attempting to update {0}", product.Name);

						bool res = false;
						if (success)
						{
							// The row's GAC box decides whether this update is also registered in
							// the GAC.
							this.UpdateEngine.GacEngine.PutInGac = (bool)fgList[row, COLNAME_GAC];
							res = this.UpdateEngine.UpdateComponent(product, log, fmStat);
						}
						if (res) 
						{
							fmStat.SetProductText("Update Complete");
							// A successful row is unticked and marked with the update date, which
							// locks its boxes against further edits.
							fgList[row, COLNAME_UPDATE] = false;
							fgList[row, COLNAME_FILEVER] = product.Build.toVerString();
							fgList[row, COLNAME_UPDTVER] = "Update: " + product.UpdateDate;
							C1.Win.C1FlexGrid.CellRange cr = fgList.GetCellRange(row, 0, row, fgList.Cols.Count - 1);
							cr.Style = fgList.Styles["Updated"];
						} 
						else 
						{
							fmStat.SetProductText("Update Failed");
							fgList[row, COLNAME_UPDTVER] = "Update Failed";
						}
					}
				}
			}

			fmStat.Close();
			// Counts chosen rows, not successful ones; the message appears only when no row was
			// chosen.
			if (cntToUpdate == 0)
				MessageBox.Show(this, "No components selected.  Please check the \"Update\" column to update a VelteNor Product", "No Product Selected", MessageBoxButtons.OK);
			log.Close();

			UpdateStatus();
		}

		private void CheckUpdates()
		{
			// One command both starts a check and, while a check runs, requests it to stop.
			if (_checkingUpdates)
			{
				_ForceStop();
			} 
			else 
			{
				_CheckForUpdates();
			}
			UpdateStatus();
		}

		private void StudioUpdate()
		{
			UpdateComponents(true, false);
			UpdateStatus();
		}

		private void StudioInstallGac()
		{
			// After confirmation installs every installed product of the selected studio that is
			// not yet in the GAC, and refreshes each one's GAC cell.
			if (MessageBox.Show("Are you sure you want to install " + SelectedStudio.Name + " to the GAC?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			foreach (C1Product product in this.UpdateEngine.ProductList)
			{
				if (product.Installed && (product.Studio == SelectedStudio.Prefix) && ! product.Gac)
				{
					GACEngine.Install(product);
					RefreshProductGacInfo(product);
				}
			}
			UpdateStatus();
		}

		private void ProductUpdate()
		{
			// Runs the update for the selected product alone, then refreshes the topic bar.
			UpdateComponents(false, true);
			UpdateStatus();
		}

		private void RefreshProductGacInfo(C1Product product)
		{
			// Queries the GAC again for the product's main file and copies the result to its row.
			// Scanning starts at row 2 because row 0 is the caption and row 1 is always a studio
			// header.
			this.UpdateEngine.GacEngine.RefreshCache();

			product.Gac = this.UpdateEngine.GacEngine.FindInGac(product.MainFile);
			
			for (int i = 2; i < fgList.Rows.Count; i++)
			{
				if ((string)fgList[i, COLNAME_PREFIX] == product.Prefix)
				{
					fgList[i, COLNAME_GAC] = product.Gac;
				}
			}
		}

		private void ProductInstallGac()
		{
			// Asks for confirmation, installs the selected product to the GAC and refreshes its
			// row and the topic bar.
			if (MessageBox.Show("Are you sure you want to install " + SelectedProduct.Name + " to the GAC?", "Confirmation", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			GACEngine.Install(this._selectedProduct);
			RefreshProductGacInfo(this._selectedProduct);
			UpdateStatus();
		}

		void _topicBar_LinkClick(object sender, C1TopicBarClickEventArgs e)
		{
			// Runs the delegate stored in the clicked link's Tag; a null Tag does nothing.
			TopicLinkClick function = (TopicLinkClick) (e.Link.Tag);

			if (function != null)
			{
				function();
			}
		}

		private void cmdUpdateLicense_Click(object sender, C1.Win.C1Command.ClickEventArgs e)
		{
			UpdateLicense();
		}
	}
}
