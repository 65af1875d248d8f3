/*
 * Shows a property grid for one gauge element and undoes its edits when the dialog closes with any
 * result other than OK. Initialize must run before the form closes, because OnFormClosed uses the
 * change service it stores. Initialize snapshots items that are not Controls to XML in memory,
 * subscribes to ComponentChanged, and only then puts the item in the grid. On a non-OK close after
 * a change, RestoreItemSavedCopy reloads that XML between change notifications raised on the
 * item's owner. Static fields carry the window size, position, sort and help pane state from the
 * last closed editor to the next one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using C1.Util.Localization;
using System.ComponentModel;
using C1.Win.C1Gauge;
using System.IO;
using System.Xml;
using System.Drawing;

namespace C1.Shared.Design.C1Gauge
{
    public class GaugeItemEditor : System.Windows.Forms.Form
    {
        #region Fields
        
        private System.ComponentModel.IContainer components;		// Required designer variable.
        private System.Windows.Forms.Panel _pnlCommand;
        private System.Windows.Forms.Button _btnCancel;
        private System.Windows.Forms.Button _btnOK;
        public System.Windows.Forms.Panel titlePanel;
        private System.Windows.Forms.Panel _pnlMain;
        /// <summary>
        /// The element being edited; its runtime type decides how it is backed up and how it is
        /// restored.
        /// </summary>
        private object _item;
        private System.Windows.Forms.Label _lbCaption;
        private System.Windows.Forms.ToolStrip _tsSort;
        private System.Windows.Forms.ToolStripButton _tsbCategorized;
        private System.Windows.Forms.ToolStripButton _tsbAlphabetical;
        private ContextMenuPropertyGrid _grid;
        /// <summary>
        /// Assigned only in Initialize; OnFormClosed unsubscribes from it and uses it to report the
        /// restore.
        /// </summary>
        private IComponentChangeService _designerService;
        /// <summary>
        /// XML bytes of the item taken in Initialize for items that are not Controls; cleared once
        /// a restore has used them.
        /// </summary>
        private byte[] _xmlItemBackup;

        /// <summary>
        /// Static, so every editor in the process shares these: each closed editor overwrites them
        /// for the next one to load.
        /// </summary>
        private static Size _lastDialogSize;
        private static Point _lastDialogLocation;
        private static PropertySort _lastDialogSort;
        private static bool _lastDialogHelpVisible = false;
        /// <summary>
        /// False until the first editor closes, so the first editor keeps the designer size and
        /// centres on its parent.
        /// </summary>
        private static bool _lastDialogIsSaved = false;

        /// <summary>
        /// Set by any ComponentChanged event raised while the dialog is open, not only events for
        /// _item.
        /// </summary>
        private bool _hasChanges = false;

        #endregion

        #region Constructors

        public GaugeItemEditor()
		{
			InitializeComponent();
			if (_lastDialogIsSaved)
			{
                this.LoadLastDialogLocation();
			}
		}

		#endregion

        #region Public

			/// <summary>
		/// Gets a boolean value that indicates whether any property of GaugeItem was changed.
		/// </summary>
        internal bool HasChanges 
		{
			get
			{
				return this._hasChanges;
			}
		}

        internal void Initialize(object gaugeItem, string caption,
			 IComponentChangeService compSevice,IServiceProvider services)
		{
			this._item = gaugeItem;
			
			this._designerService = compSevice;
						
			// Splits the caption at the first space. For "Cap Properties" the label reads "Cap
			// properties:" and the window title becomes "Properties"; a caption with no space is
			// used whole for both.
			int index = caption.IndexOf(' ');
			string shortCaption = index >= 0 ? caption.Substring(0, index) : caption;
			Text = index >= 0 ? caption.Substring(index + 1) : shortCaption;
            _lbCaption.Text = String.Format(ControlLocalizer.GetText("{0} properties:"), shortCaption);

			// Controls get no XML snapshot, so a cancelled edit of a Control is never rolled back.
			if (!(gaugeItem is Control))
			{
                CreateEditingItemBackup(); // created deep copy of the GaugeItem
			}
			
			this._grid.Site = new ComponentSite(services, this._grid);

            // set Changed event handler before listing a gauge element.
            this._designerService.ComponentChanged += new ComponentChangedEventHandler(this.OnComponentChanged);

            // Adding editing a gauge element.
			this._grid.SelectedObject = gaugeItem;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// Init focus. 
            // PropertyGrid has to be focused to avoid inheriting of tab order from the previous activated window.
			// It can be also made initially on opening the form 
            // because it has the same tab order as the property grid has (focused one is grid, then buttons OK, Cancel).
            this.SelectNextControl(this._btnCancel, true, true, true, true);
		}

		/// <summary>
		/// The handler is removed before any restore, so the change notifications that
		/// RestoreItemSavedCopy raises do not reach OnComponentChanged.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
            this.SaveLastDialogLocation();

            this._designerService.ComponentChanged -= new ComponentChangedEventHandler(this.OnComponentChanged);

			base.OnFormClosed(e);
		
			// If an editor has been closed with a Cancel action than 
			// the editing item needs to be restored.
			if (this._hasChanges && this.DialogResult != DialogResult.OK)
			{
				// Any result other than OK, including closing the window, counts as cancel. A
				// Control has no backup, so its edits remain, and only the flag is cleared so that
				// HasChanges reports false.
				if (this._item is Control)
				{
					this._hasChanges = false;
				}
				else
				{
					RestoreItemSavedCopy();
				}
			}
		}

        #endregion

        #region Private

        /// <summary>
        /// Records only that something changed; the sender and the changed component are not
        /// checked.
        /// </summary>
        void OnComponentChanged(Object sender, ComponentChangedEventArgs e)
        {
            this._hasChanges = true;
        }

        /// <summary>
        /// Acts only when the current sort is Alphabetical; other values, such as NoSort, are left
        /// unchanged.
        /// </summary>
        private void _tsbCategorized_Click(object sender, EventArgs e)
        {
            // Categorized sorting
            if (this._grid.PropertySort == PropertySort.Alphabetical)
                this._grid.PropertySort = PropertySort.CategorizedAlphabetical;
        }

        private void _tsbAlphabetical_Click(object sender, EventArgs e)
        {
            // Alphabetical sorting
            if (this._grid.PropertySort == PropertySort.CategorizedAlphabetical)
                this._grid.PropertySort = PropertySort.Alphabetical;
        }

        /// <summary>
        /// Any sort other than CategorizedAlphabetical, including NoSort, checks the Alphabetical
        /// button.
        /// </summary>
        private void _grid_PropertySortChanged(object sender, EventArgs e)
        {
            // check the appropriate sort button when the PropertySort changes. 
            if (this._grid.PropertySort == PropertySort.CategorizedAlphabetical)
            {
                this._tsbCategorized.Checked = true;
                this._tsbAlphabetical.Checked = false;
            }
            else // Alphabetical sorting
            {
                this._tsbCategorized.Checked = false;
                this._tsbAlphabetical.Checked = true;
            }
        }

        /// <summary>
        /// Runs on every close, whatever the result, so even a cancelled editor sets the layout of
        /// the next one.
        /// </summary>
        private void SaveLastDialogLocation()
        {
            // Saving ...
            _lastDialogSize = this.Size;
            _lastDialogLocation = this.Location;
            _lastDialogSort = this._grid.PropertySort;
            _lastDialogHelpVisible =this._grid.HelpVisible;
            _lastDialogIsSaved = true;
        }
        
        /// <summary>
        /// StartPosition must be Manual, otherwise the CenterParent value set in
        /// InitializeComponent overrides the Location restored here.
        /// </summary>
        private void LoadLastDialogLocation()
        {
            // Loading ...
            this.Size = _lastDialogSize;
            this.StartPosition=FormStartPosition.Manual;
            this.Location = _lastDialogLocation;
            this._grid.PropertySort = _lastDialogSort;
            this._grid.HelpVisible = _lastDialogHelpVisible;
        }

         /// <summary>
         /// Each supported type writes itself with its own method. The matching restore branch in
         /// RestoreItemSavedCopy reads the XML back with that type's load method.
         /// </summary>
         private void CreateEditingItemBackup()
        {
            // The backup is created because some editing item controls 
            // modify (save) properties immidiatelly without the standard OK/Cancel buttons.
            // Thus the item need to be restored manually within this editor form.

            MemoryStream mstream = new MemoryStream();
            XmlWriter xw = System.Xml.XmlWriter.Create(mstream);
           
            // An editing item needs to be preserved in 'undoable' state - it is deep-copied to XML format.
            object item = this._item;
            if (item is C1GaugeBase)
                ((C1GaugeBase)item).Save(xw);
            else if (item is C1GaugeBaseShape)
                ((C1GaugeBaseShape)item).WriteXml(xw);
            else if (item is C1GaugeDecorator)
                ((C1GaugeDecorator)item).WriteElement(xw);
            else if (item is C1GaugePointer)
                ((C1GaugePointer)item).WriteXml(xw);
            else if (item is C1GaugeCap)
                ((C1GaugeCap)item).SaveCap(xw);
           
            // Closing flushes the writer's buffered output into the stream; calling ToArray before
            // this could miss the tail of the XML.
            xw.Close();

            // Only the bytes are kept, so the stream can be disposed straight away.
            this._xmlItemBackup = mstream.ToArray();
            mstream.Dispose();
        }

        private void RestoreItemSavedCopy()
        {
            object item = this._item;
            XmlDocument xmlDoc = new XmlDocument();
            // With a null resolver, Load does not fetch external DTDs or entities referenced in
            // the XML.
            xmlDoc.XmlResolver = null;
            MemoryStream mstream = new MemoryStream(this._xmlItemBackup);
            xmlDoc.Load(mstream);

            // An editing item is restored - it is deep-undoed from XML format.
            if (item is C1GaugeBase)
            {
                // Each branch wraps the reload in OnComponentChanging and OnComponentChanged, so
                // the designer sees the restore as a change to the owning component.
                C1GaugeBase gauge = (C1GaugeBase)item;
                this._designerService.OnComponentChanging(gauge, null);
                gauge.Load(xmlDoc);
                this._designerService.OnComponentChanged(gauge, null, null, null);
            }
            else if (item is C1GaugeBaseShape)
            {
                C1GaugeBaseShape shape = (C1GaugeBaseShape)item;
                // The shape is reported as a change to its owner's CoverShapes property, or to
                // FaceShapes if CoverShapes does not contain it.
                object owner = shape.GetOwnerTarget();
                PropertyDescriptor descriptor = null;
                if (owner != null)
                {
                    // Provides the designer with a notification that member is about to change. Using OnComponentChanging to get descriptor.
                    descriptor = TypeDescriptor.GetProperties(owner)["CoverShapes"];
                    if (descriptor != null)
                    {
                        // to determine if the shape is in CoverShapes or FaceShapes collection
                        BaseShapeCollection sc = (BaseShapeCollection)descriptor.GetValue(owner);
                        if (!sc.ContainsShape(shape))
                            descriptor = TypeDescriptor.GetProperties(owner)["FaceShapes"];
                    }
                }
                // With no owner, or no CoverShapes property on it, the shape is not reloaded and
                // keeps its edited state.
                if (descriptor != null)
                {
                    this._designerService.OnComponentChanging(owner, descriptor);
                    shape.LoadFromDocument(xmlDoc);
                    this._designerService.OnComponentChanged(owner, descriptor, null, null);
                }
            }
            else if (item is C1GaugeDecorator)
            {
                C1GaugeDecorator decor = (C1GaugeDecorator)item;
                C1GaugeBase gauge = decor.GetOwnerGauge();
                // Decorators, pointers and caps are restored only while attached to a gauge;
                // otherwise their edits stay.
                if (gauge != null)
                {
                    PropertyDescriptor descriptor = TypeDescriptor.GetProperties(gauge)["Decorators"];
                    this._designerService.OnComponentChanging(gauge, descriptor);
                    decor.LoadFromDocument(xmlDoc);
                    this._designerService.OnComponentChanged(gauge, descriptor, null, null);
                }
            }
            else if (item is C1GaugePointer)
            {
                C1GaugePointer pointer = (C1GaugePointer)item;
                C1GaugeBase gauge = pointer.GetGauge();
                if (gauge != null)
                {
                    // An attached pointer is reported under the Pointer property, any other
                    // pointer under MorePointers.
                    PropertyDescriptor descriptor = TypeDescriptor.GetProperties(gauge)[pointer.IsAttached() ? "Pointer" : "MorePointers"];
                    this._designerService.OnComponentChanging(gauge, descriptor);
                    pointer.LoadXmlDocument(xmlDoc);
                    this._designerService.OnComponentChanged(gauge, descriptor, null, null);
                }
            }
            else if (item is C1GaugeCap)
            {
                C1GaugeCap cap = (C1GaugeCap)item;
                C1RadialGauge gauge = cap.Gauge();
                if (gauge != null)
                {
                    PropertyDescriptor descriptor = TypeDescriptor.GetProperties(gauge)["Cap"];
                    this._designerService.OnComponentChanging(gauge, descriptor);
                    cap.LoadDocument(xmlDoc);
                    this._designerService.OnComponentChanged(gauge, descriptor, null, null);
                }
            }
            // The backup is released once it has been applied.
            this._xmlItemBackup = null;
            mstream.Dispose();
        }
 
#endregion

        #region Disposing

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
			base.Dispose(disposing);
        }

		#endregion
        
		#region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources =
              new System.ComponentModel.ComponentResourceManager(typeof(GaugeItemEditor));
            this._pnlCommand = new System.Windows.Forms.Panel();
            this._btnCancel = new System.Windows.Forms.Button();
            this._btnOK = new System.Windows.Forms.Button();
            this.titlePanel = new System.Windows.Forms.Panel();
            this._lbCaption = new System.Windows.Forms.Label();
            this._pnlMain = new System.Windows.Forms.Panel();
            this._grid = new ContextMenuPropertyGrid();
            this._tsSort = new System.Windows.Forms.ToolStrip();
            this._tsbCategorized = new System.Windows.Forms.ToolStripButton();
            this._tsbAlphabetical = new System.Windows.Forms.ToolStripButton();
            this._pnlCommand.SuspendLayout();
            this._tsSort.SuspendLayout();
            this.titlePanel.SuspendLayout();
            this._pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pnlCommand
            // 
            this._pnlCommand.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(53)))), ((int)(((byte)(72)))), ((int)(((byte)(105)))));
            this._pnlCommand.Controls.Add(this._btnCancel);
            this._pnlCommand.Controls.Add(this._btnOK);
            this._pnlCommand.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnlCommand.Location = new System.Drawing.Point(0, 299);
            this._pnlCommand.Name = "commandPanel";
            this._pnlCommand.Size = new System.Drawing.Size(268, 35);
            this._pnlCommand.TabIndex = 0;
            // 
            // _btnCancel
            // 
            this._btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.Location = new System.Drawing.Point(184, 6);
            this._btnCancel.Name = "btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(78, 23);
            this._btnCancel.TabIndex = 4;
            this._btnCancel.Text = "Cancel";
            this._btnCancel.UseVisualStyleBackColor = true;
            // 
            // _btnOK
            // 
            this._btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this._btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnOK.Location = new System.Drawing.Point(99, 6);
            this._btnOK.Name = "btnOK";
            this._btnOK.Size = new System.Drawing.Size(80, 23);
            this._btnOK.TabIndex = 3;
            this._btnOK.Text = "OK";
            this._btnOK.UseVisualStyleBackColor = true;
            // 
            // titlePanel
            // 
            this.titlePanel.Controls.Add(this._tsSort);
            this.titlePanel.Controls.Add(this._lbCaption);
            this.titlePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.titlePanel.Location = new System.Drawing.Point(0, 0);
            this.titlePanel.Name = "titlePanel";
            this.titlePanel.Size = new System.Drawing.Size(268, 26);
            this.titlePanel.TabIndex = 1;
            // 
            // _lbCaption
            // 
            this._lbCaption.Location = new System.Drawing.Point(3, 5);
            this._lbCaption.Name = "lbCaption";
            this._lbCaption.Size = new System.Drawing.Size(380, 19);
            this._lbCaption.TabIndex = 0;
            this._lbCaption.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _pnlMain
            // 
            this._pnlMain.Controls.Add(this._grid);
            this._pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnlMain.Location = new System.Drawing.Point(0, 21);
            this._pnlMain.Name = "mainPanel";
            this._pnlMain.Padding = new System.Windows.Forms.Padding(3, 2, 3, 3);
            this._pnlMain.Size = new System.Drawing.Size(268, 278);
            this._pnlMain.TabIndex = 2;
            // 
            // _grid
            // 
            this._grid.CategoryForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(160)))), ((int)(((byte)(160)))), ((int)(((byte)(160)))));
            this._grid.CommandsVisibleIfAvailable = false;
            this._grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this._grid.HelpBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(222)))), ((int)(((byte)(225)))), ((int)(((byte)(231)))));
            this._grid.LineColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this._grid.Location = new System.Drawing.Point(3, 2);
            this._grid.Name = "grid";
            this._grid.Size = new System.Drawing.Size(262, 272);
            this._grid.TabIndex = 2;
            this._grid.ToolbarVisible = false;
            this._grid.PropertySortChanged += new System.EventHandler(this._grid_PropertySortChanged);
            // 
            // _tsSort
            // 
            this._tsSort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom)));
            this._tsSort.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(199)))), ((int)(((byte)(216)))));
            this._tsSort.Dock = System.Windows.Forms.DockStyle.None;
            this._tsSort.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._tsSort.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._tsbCategorized,
            this._tsbAlphabetical});
            this._tsSort.Location = new System.Drawing.Point(220, 2);
            this._tsSort.Name = "tsSort";
            this._tsSort.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this._tsSort.Size = new System.Drawing.Size(49, 25);
            this._tsSort.TabIndex = 1;
            // 
            // _tsbCategorized
            // 
            this._tsbCategorized.Checked = true;
            this._tsbCategorized.CheckState = System.Windows.Forms.CheckState.Checked;
            this._tsbCategorized.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._tsbCategorized.Image = ((System.Drawing.Image)(resources.GetObject("tsbCategorized.Image")));
            this._tsbCategorized.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsbCategorized.Name = "tsbCategorized";
            this._tsbCategorized.Size = new System.Drawing.Size(23, 22);
            this._tsbCategorized.Text = "Categorized";
            this._tsbCategorized.Click += new System.EventHandler(this._tsbCategorized_Click);
            // 
            // _tsbAlphabetical
            // 
            this._tsbAlphabetical.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._tsbAlphabetical.Image = ((System.Drawing.Image)(resources.GetObject("tsbAlphabetical.Image")));
            this._tsbAlphabetical.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsbAlphabetical.Name = "tsbAlphabetical";
            this._tsbAlphabetical.Size = new System.Drawing.Size(23, 22);
            this._tsbAlphabetical.Text = "Alphabetical";
            this._tsbAlphabetical.Click += new System.EventHandler(this._tsbAlphabetical_Click);

            // 
            // GaugeItemEditor
            // 
            this.AcceptButton = this._btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(188)))), ((int)(((byte)(199)))), ((int)(((byte)(216)))));
            this.CancelButton = this._btnCancel;
            this.ClientSize = new System.Drawing.Size(286, 372);
            this.Controls.Add(this._pnlMain);
            this.Controls.Add(this.titlePanel);
            this.Controls.Add(this._pnlCommand);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(191, 236);
            this.Name = "GaugeItemEditor";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this._pnlCommand.ResumeLayout(false);
            this._tsSort.ResumeLayout(false);
            this._tsSort.PerformLayout();
            this.titlePanel.ResumeLayout(false);
            this._pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
