/*
 * Lets a designer choose a gauge template from a list and returns it as an XmlDocument. The static
 * ShowTemplateDialog reuses one form instance, sets the kind of element to load and shows the form
 * modally. The constructor indexes the embedded XML resources once, by their root element, and the
 * Shown handler picks either those built-in templates or a folder named by a per-user registry
 * value. UpdateFiles fills the category combo box; its selection filters the list box, and the
 * list selection loads a template into a preview panel and sets _result. The flags _ignoreEvents
 * and _itemChangedBySoftware stop handler cascades while selections are changed by code, and
 * closing the form disposes the preview gauges and saves or removes the folder choice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;

using C1.Util.Localization;

namespace C1.Shared.Design.C1Gauge
{
	internal class GaugeTemplateForm : Form
	{
		/// <summary>
		/// Prefix of embedded resource names that count as built-in templates; its length is cut
		/// off each matching name to leave "category.name.ext".
		/// </summary>
		private const string Gauges = "C1.Win.C1Gauge.Design.Shared.Gauge.Net.Gauges.";

		/// <summary>
		/// One instance is reused for every call, so the built-in index and the last-chosen
		/// category and name fields persist between showings.
		/// </summary>
		private static GaugeTemplateForm _loadTemplateForm;
		/// <summary>
		/// Kind of template being picked: Middle is a gauge container, End a radial gauge, Fill a
		/// linear gauge; Start marks a stream whose root element matched none of these.
		/// </summary>
		private ElementSide _type;
		/// <summary>
		/// Template loaded for the current list selection; while it is null, OK does nothing.
		/// </summary>
		private XmlDocument _result;
		private object _gaugePanel;
		private RadialGauge _gaugeToLoadRadial;
		private LinearGauge _gaugeToLoadLinear;
		/// <summary>
		/// _path starts as the assembly's folder and is replaced by the registry value or by the
		/// folder dialog.
		/// </summary>
		private Assembly _assembly;
		private string _path;
		private string _lastContainerTemplateCategory;
		private string _lastRadialTemplateCategory;
		private string _lastLinearTemplateCategory;
		private string _lastContainerTemplateName;
		private string _lastRadialTemplateName;
		private string _lastLinearTemplateName;
		/// <summary>
		/// True when templates come from embedded resources rather than _path; it also decides
		/// whether closing saves or deletes the registry value.
		/// </summary>
		private bool _useBuiltInTemplates;
		/// <summary>
		/// While set, UpdateFiles and groupComboBox_SelectedIndexChanged skip their follow-on
		/// preview and focus steps, so the Shown handler can restore a saved selection itself.
		/// </summary>
		private bool _ignoreEvents;
		/// <summary>
		/// While set, both SelectedIndexChanged handlers return at once, so selection changes made
		/// by code do not refill the list or reload the preview.
		/// </summary>
		private bool _itemChangedBySoftware;

		private IContainer components;
		private Button okButton;
		private Button cancelButton;
		private Label captionLabel;
		private Button resetButton;
		private Button pathButton;
		private Panel gaugePanel1Panel;
		private ListBox listBox1;
		private Label label2;
		private Label pathLabel;
		private ComboBox groupComboBox;
		private Panel panel1;
		private Label hintLabel;

		/// <summary>
		/// Returns the loaded template when the user confirms with OK, otherwise null; _result is
		/// cleared after each showing so a later cancel cannot return the earlier document.
		/// </summary>
		static public XmlDocument ShowTemplateDialog( ElementSide type, string productName)
		{
        	XmlDocument result = null;

			if (_loadTemplateForm == null)
			{
				_loadTemplateForm = new GaugeTemplateForm();
			}
            _loadTemplateForm.Text = string.Format(GaugeDesignStrings.LoadFromTemplateText, productName);

			// Must be set before ShowDialog, because the Shown handler reads it to choose the
			// lists and preview gauge.
			_loadTemplateForm._type = type;
			if (_loadTemplateForm.ShowDialog() == DialogResult.OK)
			{
				result = _loadTemplateForm._result;
			}
			_loadTemplateForm._result = null;
			return result;
		}

		/// <summary>
		/// _dirs and _categorys hold the items and categories for the current source and kind; the
		/// _builtIn lists are filled once by the constructor, one item list and one category list
		/// per kind.
		/// </summary>
		private List<GaugeTemplateItem> _dirs = new List<GaugeTemplateItem>();
		private List<string> _categorys = new List<string>();
		private List<GaugeTemplateItem> _builtInContainers = new List<GaugeTemplateItem>();
		private List<string> _builtInContainerCategories = new List<string>();
		private List<GaugeTemplateItem> _builtInRadials = new List<GaugeTemplateItem>();
		private List<string> _builtInRadialCategories = new List<string>();
		private List<GaugeTemplateItem> _builtInLinears = new List<GaugeTemplateItem>();
		private List<string> _builtInLinearCategories = new List<string>();

		internal class GaugeTemplateItem
		{
			/// <summary>
			/// A manifest resource name for built-in items, a file path for folder items; ToString
			/// supplies the list box text.
			/// </summary>
			internal string templatePath;
			internal string displayName;
			internal string group;
			internal GaugeTemplateItem(string filePath, string name, string categoryName)
			{
				this.templatePath = filePath;
				this.displayName = name;
				this.group = categoryName;
			}
			public override string ToString()
			{
				return displayName;
			}
			public override int GetHashCode()
			{
				return displayName.GetHashCode();
			}
		}

		public GaugeTemplateForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			//
			// Fix design-time appearance
			//
            
			Enabler gaugePanel = new Enabler();
			gaugePanel.UseTransitionEffect = false;
			gaugePanel.Selectable = false;
			gaugePanel.Dock = DockStyle.Fill;
			// Double-clicking the preview acts like pressing OK.
			gaugePanel.DoubleClick += new EventHandler(OkButton_Click);
			gaugePanel1Panel.Controls.Add(gaugePanel);
            _gaugePanel = gaugePanel;

			//
			// Get data from embedded resources
			//

			_assembly = Assembly.GetExecutingAssembly();

			_path = Path.GetDirectoryName(_assembly.Location);

			string[] resources = _assembly.GetManifestResourceNames();
			int prefixLength = Gauges.Length;
			for (int j = 0; j < resources.Length; j++)
			{
				string resourceName = resources[j];
				if (resourceName.StartsWith(Gauges))
				{
					// A resource that fails to open or parse is left out silently.
					try
					{
						Stream stream = _assembly.GetManifestResourceStream(resourceName);
						// GetStreamType closes the stream; resources with an unrecognised root
						// element are skipped.
						ElementSide type = GetStreamType(stream);
						if (type == ElementSide.Start) continue;

						// Drops the prefix and the last four characters, such as ".xml": prefix +
						// "Dark_Blue.Speedo.xml" gives "Dark_Blue.Speedo", then category "Dark
						// Blue" and name "Speedo".
						resourceName = resourceName.Substring(prefixLength, resourceName.Length - prefixLength - 4);
						int pos = resourceName.IndexOf('.');
						string category;
						// Without a dot, for example "Speedo", the item goes into the default
						// category; with several dots only the first one splits.
						if (pos < 0)
						{
							category = GaugeDesignStrings.DefaultText;
						}
						else
						{
                            category = resourceName.Substring(0, pos).Replace('_', ' ');
							resourceName = resourceName.Substring(pos + 1);
						}

						switch (type)
						{
							case ElementSide.Middle:
								// The item keeps the full resource name so the list selection can
								// reopen the stream.
								_builtInContainers.Add(new GaugeTemplateItem(resources[j], resourceName, category));
								AddCategory(category, _builtInContainerCategories);
								break;

							case ElementSide.End:
								_builtInRadials.Add(new GaugeTemplateItem(resources[j], resourceName, category));
								AddCategory(category, _builtInRadialCategories);
								break;

							case ElementSide.Fill:
								_builtInLinears.Add(new GaugeTemplateItem(resources[j], resourceName, category));
								AddCategory(category, _builtInLinearCategories);
								break;
						}
					} 
					catch
					{
					}
				}
			}

			// Categories are sorted here; items need no sorting because the list box has Sorted
			// set.
			_builtInContainerCategories.Sort();
			_builtInRadialCategories.Sort();
            _builtInLinearCategories.Sort();
		}

		/// <summary>
		/// Chooses the template source, adds an empty gauge of the needed kind for the preview, and
		/// restores the category and item last accepted for this kind.
		/// </summary>
		private void LoadTemplateForm_Shown(object sender, EventArgs e)
		{
			string templatesPath = null;
			RegistryKey rkey = null;
			try
			{
                rkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\VelteNor\\C1Gauge", false);
				if (rkey != null)
				{
					templatesPath = rkey.GetValue("TemplatesPath") as string;
				}
			} 
			catch
			{
			}
			if (rkey != null)
			{
				rkey.Close();
			}
			// A missing or empty registry value selects the built-in gallery.
			if (string.IsNullOrEmpty(templatesPath))
			{
				_useBuiltInTemplates = true;
			}
			else
			{
				_useBuiltInTemplates = false;
				_path = templatesPath;
			}

			string lastCategoryName = null;
			string lastItemName = null;
			// Containers load into the whole preview panel, so only radial and linear kinds add a
			// gauge for the list selection to load into.
			switch (this._type)
			{
				case ElementSide.Middle:
					lastCategoryName = _lastContainerTemplateCategory;
					lastItemName = _lastContainerTemplateName;
					break;

				case ElementSide.End:
					lastCategoryName = _lastRadialTemplateCategory;
					lastItemName = _lastRadialTemplateName;

					RadialGauge radialGauge = new RadialGauge();
					((Enabler)_gaugePanel).Gauges.Add(radialGauge);
					_gaugeToLoadRadial = radialGauge;
					break;

				case ElementSide.Fill:
					lastCategoryName = _lastLinearTemplateCategory;
					lastItemName = _lastLinearTemplateName;

					LinearGauge linearGauge = new LinearGauge();
					((Enabler)_gaugePanel).Gauges.Add(linearGauge);
					_gaugeToLoadLinear = linearGauge;
					break;
			}

			if (lastCategoryName == null)
			{
				UpdateFiles();
				return;
			}

			// Suppresses SetFocus inside UpdateFiles, because the saved selection is restored
			// below instead.
			_ignoreEvents = true;
			UpdateFiles();
			_ignoreEvents = false;

			// Exact string match; if the saved category is gone, the loop ends and SetFocus shows
			// the first category.
			for (int i = 0; i < groupComboBox.Items.Count; i++)
			{
				if ((string)groupComboBox.Items[i] == lastCategoryName)
				{
					// Selecting with the flag set keeps the handler from running; it is then
					// called directly with _ignoreEvents so it fills the list without loading a
					// preview.
					_itemChangedBySoftware = true;
					groupComboBox.SelectedIndex = i;
					_itemChangedBySoftware = false;

					_ignoreEvents = true;
					groupComboBox_SelectedIndexChanged(null, EventArgs.Empty);
					_ignoreEvents = false;

					for (int j = 0; j < listBox1.Items.Count; j++)
					{
						if (((GaugeTemplateItem)listBox1.Items[j]).displayName == lastItemName)
						{
							_itemChangedBySoftware = true;
							listBox1.SelectedIndex = j;
							_itemChangedBySoftware = false;
							break;
						}
					}
					// Loads the preview once: the restored item, or the first item (selected by
					// the category handler) when the saved name is not found.
					listBox1_SelectedIndexChanged(null, EventArgs.Empty);
					listBox1.Focus();
					return;
				}
			}

			SetFocus();
		}

		/// <summary>
		/// Disposes all preview gauges so the next showing starts empty, then stores a custom
		/// folder in the registry or deletes the value for the built-in gallery; registry errors
		/// are ignored.
		/// </summary>
		private void LoadTemplateForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			Enabler gaugePanel = (Enabler)_gaugePanel;
			gaugePanel.Gauges.DisposeAll();
			gaugePanel.UseTransitionEffect = false;
			gaugePanel.Selectable = false;
			_gaugeToLoadRadial = null;
            _gaugeToLoadLinear = null;

			RegistryKey rkey = null;
			try
			{
				if (!_useBuiltInTemplates)
				{
                    rkey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\VelteNor\\C1Gauge");
					if (rkey != null)
					{
						rkey.SetValue("TemplatesPath", this._path);
					}
				}
				else
				{
					rkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\VelteNor\\C1Gauge", true);
					if (rkey != null)
					{
						rkey.DeleteValue("TemplatesPath", false);
					}
				}
			}
			catch
			{
			}
			if (rkey != null)
			{
				rkey.Close();
			}
		}

		private void PathButton_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
				dialog.SelectedPath = _path;
				dialog.ShowNewFolderButton = false;
                dialog.Description = ControlLocalizer.GetText("Select a Folder with Gauge Templates");
				if (dialog.ShowDialog() == DialogResult.OK)
				{
					this._useBuiltInTemplates = false;
					this._path = dialog.SelectedPath;
					// Clearing the categories makes the next showing skip the restore step; the
					// name fields stay but are only used with a category.
					_lastContainerTemplateCategory = null;
					_lastRadialTemplateCategory = null;
					_lastLinearTemplateCategory = null;
					UpdateFiles();
				}
			}
		}

        private void ResetButton_Click(object sender, EventArgs e)
		{
			this._useBuiltInTemplates = true;
			_lastContainerTemplateCategory = null;
			_lastRadialTemplateCategory = null;
			_lastLinearTemplateCategory = null;
			UpdateFiles();
		}

        /// <summary>
        /// Rebuilds _dirs and _categorys for the current source and kind and refills the combo box,
        /// selecting its first category when there is one.
        /// </summary>
        private void UpdateFiles()
        {
            _dirs.Clear();
            _categorys.Clear();

            // Resetting to the gallery only matters while a folder is in use.
            resetButton.Enabled = !this._useBuiltInTemplates;
            if ( this._useBuiltInTemplates)
			{
				pathLabel.Text = GaugeDesignStrings.BuiltInGalleryText;
				switch (_type)
				{
					case ElementSide.Middle:
						_dirs.AddRange( _builtInContainers);
						_categorys.AddRange(_builtInContainerCategories);
						break;

					case ElementSide.End:
						_dirs.AddRange(_builtInRadials);
						_categorys.AddRange(_builtInRadialCategories);
						break;

					case ElementSide.Fill:
						_dirs.AddRange(_builtInLinears);
						_categorys.AddRange(_builtInLinearCategories);
						break;
				}
			}
			else
			{
                pathLabel.Text = this._path;

				// XML files directly in the folder go to the default category, and each immediate
				// subfolder becomes a category: "Blue\a.xml" lands in "Blue"; deeper folders are
				// not scanned.
				if (Directory.Exists(this._path))
				{
                    AddSubItem(this._path, GaugeDesignStrings.DefaultText);
                    string[] subDirs = null;
					try
					{
                        subDirs = Directory.GetDirectories(this._path, "*", SearchOption.TopDirectoryOnly);
					}
					catch
					{
					}
					if (subDirs != null)
					{
                        for (int d = 0; d < subDirs.Length; d++)
                        {
                            string sn = subDirs[d];
                            // The category name is the text after the last backslash.
                            int pos = sn.LastIndexOf('\\');
                            if (pos > 0)
                            {
                                sn = sn.Substring(pos + 1);
                                AddSubItem(subDirs[d], sn);
                            }
                        }
                    }
                    // Built-in categories are already sorted; folder categories are sorted here.
                    _categorys.Sort();
				}
			}

			// Stops Clear and SelectedIndex from refilling the list; the refill happens through
			// SetFocus or the Shown handler.
			_itemChangedBySoftware = true;
			groupComboBox.Items.Clear();

            if ( this._categorys.Count == 0)
            {
                groupComboBox.SelectedIndex = -1;
            }
            else
            {
                for (int i = 0; i < this._categorys.Count; i++)
                {
                    groupComboBox.Items.Add(this._categorys[i]);
                }
                groupComboBox.SelectedIndex = 0;
            }
			_itemChangedBySoftware = false;

			if (!_ignoreEvents)
			{
				SetFocus();
			}
        }

		/// <summary>
		/// Fills the list for the selected category and previews its first item, then focuses the
		/// list, or the path button when no templates were found.
		/// </summary>
		private void SetFocus()
		{
			groupComboBox_SelectedIndexChanged(null, EventArgs.Empty);
			if (this._dirs.Count == 0)
			{
				pathButton.Focus();
			}
			else
			{
				listBox1.Focus();
			}
		}

		/// <summary>
		/// Adds only files whose root element matches _type, and adds the category only when such a
		/// file exists, so folders without matches do not appear; an unreadable folder is skipped.
		/// </summary>
		private void AddSubItem(string dirPath, string category)
		{
			string[] subFiles = null;
			try
			{
                subFiles = Directory.GetFiles(dirPath, "*.xml", SearchOption.TopDirectoryOnly);
			} 
			catch
			{
				return;
			}
            for (int f = 0; f < subFiles.Length; f++)
            {
                string path = subFiles[f];
				try
				{
					FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
					if (GetStreamType(fs) == this._type)
					{
						string name = Path.GetFileNameWithoutExtension(path);
						this._dirs.Add(new GaugeTemplateItem(path, name, category));
						AddCategory(category, this._categorys);
					}
				}
				catch
				{
				}
			}
		}

		/// <summary>
		/// Reads only the name of the first content element; the stream is closed even on failure,
		/// and parse errors reach the callers, which catch them.
		/// </summary>
		private ElementSide GetStreamType(Stream stream)
		{
			ElementSide type = ElementSide.Start;
            XmlReader reader = null;
			try
			{
                reader = XmlReader.Create(stream);
				// Skips the XML declaration, comments and whitespace to reach the root element.
				reader.MoveToContent();
                switch (reader.Name)
                {
					case "gaugeContainer":
                        type = ElementSide.Middle;
                        break;
					case "radialGauge":
						type = ElementSide.End;
						break;
					case "linearGauge":
						type = ElementSide.Fill;
						break;
				}
			}
			finally 
			{
				if (reader != null)
				{
					reader.Close();
				}
				stream.Close();
			}
			return type;
		}

		/// <summary>
		/// Keeps the list free of duplicates in first-seen order, using exact, case-sensitive
		/// comparison.
		/// </summary>
		private void AddCategory(string categoryName, List<string> categorys)
		{
			for (int i = categorys.Count - 1; i >= 0; i--)
			{
				if (categorys[i] == categoryName) return;
			}
			categorys.Add(categoryName);
		}

		private void groupComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_itemChangedBySoftware) return;

			_itemChangedBySoftware = true;
			listBox1.BeginUpdate();
			listBox1.Items.Clear();

            int idx = groupComboBox.SelectedIndex;
            if ( idx >= 0)
            { 
                // Indexing _categorys by the combo index works because UpdateFiles adds the combo
                // items in the same order.
                string categoryName = _categorys[idx];

                int i;
                for ( i = 0; i < _dirs.Count; i++)
                {
                    GaugeTemplateItem dir = _dirs[i];
                    if (dir.group == categoryName)
                    {
                        listBox1.Items.Add(dir);
                    }
                }

			    // The flag is still set, so selecting the first item does not load it; the preview
			    // is loaded afterwards unless _ignoreEvents is set.
			    listBox1.SelectedIndex = 0;
			}
			listBox1.EndUpdate();
			_itemChangedBySoftware = false;

			if (!_ignoreEvents)
			{
				listBox1_SelectedIndexChanged(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// After the user commits a category, focus moves to the list if any templates exist.
		/// </summary>
		private void groupComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			if (this._dirs.Count > 0)
			{
				listBox1.Focus();
			}
		}

		/// <summary>
		/// _result is cleared first, so a failed or empty load leaves it null and OK stays
		/// ineffective.
		/// </summary>
		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_itemChangedBySoftware) return;

			int listIndex = listBox1.SelectedIndex;
			_result = null;
            switch (_type)
			{
				case ElementSide.Middle:
		            Enabler gaugePanel = (Enabler)_gaugePanel;
					if (listIndex >= 0)
					{
						try
						{
							GaugeTemplateItem desc = ((GaugeTemplateItem)listBox1.Items[listIndex]);

							XmlDocument doc = new XmlDocument();
							// With no resolver, Load does not fetch external DTDs or entities.
							doc.XmlResolver = null;
							if (_useBuiltInTemplates)
							{
						        doc.Load(_assembly.GetManifestResourceStream(desc.templatePath));
							}
							else
							{
								doc.Load(desc.templatePath);
							}
        		            gaugePanel.Load(doc);

							_result = doc;
						}
						catch
						{
						}
					}
					// With no selection or a failed load, the preview is emptied.
					if (_result == null)
					{
						gaugePanel.Gauges.DisposeAll();
					}
		            // Set again after each load or clear, as in the constructor, so the preview
		            // stays without transitions or selection.
		            gaugePanel.UseTransitionEffect = false;
					gaugePanel.Selectable = false;

					break;

				case ElementSide.End:
					if (listIndex >= 0)
					{
						try
						{
							GaugeTemplateItem desc = ((GaugeTemplateItem)listBox1.Items[listIndex]);

							XmlDocument doc = new XmlDocument();
							doc.XmlResolver = null;
							if (_useBuiltInTemplates)
							{
						        doc.Load(_assembly.GetManifestResourceStream(desc.templatePath));
							}
							else
							{
								doc.Load(desc.templatePath);
							}
        		            // Loads into the gauge that the Shown handler added for this kind.
        		            _gaugeToLoadRadial.Load(doc);

							_result = doc;
						}
						catch
						{
						}
					}
					if (_result == null)
					{
        		        // When nothing loads, the gauge is reset to an empty layout and excluded
        		        // from hit testing.
        		        _gaugeToLoadRadial.ResetLayout();
		                _gaugeToLoadRadial.HitTestable = false;
		            }
					break;

				case ElementSide.Fill:
					if (listIndex >= 0)
					{
						try
						{
							GaugeTemplateItem desc = ((GaugeTemplateItem)listBox1.Items[listIndex]);

							XmlDocument doc = new XmlDocument();
							doc.XmlResolver = null;
							if (_useBuiltInTemplates)
							{
						        doc.Load(_assembly.GetManifestResourceStream(desc.templatePath));
							}
							else
							{
								doc.Load(desc.templatePath);
							}
        		            _gaugeToLoadLinear.Load(doc);

							_result = doc;
						}
						catch
						{
						}
					}
					if (_result == null)
					{
        		        _gaugeToLoadLinear.ResetLayout();
		                _gaugeToLoadLinear.HitTestable = false;
		            }
					break;
            }
		}

		private void ListBox1_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			// Only a double-click on an item accepts; a click on the empty area below the items
			// does nothing.
			if (((ListBox)sender).IndexFromPoint(e.X, e.Y) != ListBox.NoMatches)
			{
				OkButton_Click(sender, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Accepts only when a template is loaded, records its category and display name for this
		/// kind so the next showing can restore them, and setting DialogResult closes the modal
		/// form.
		/// </summary>
		private void OkButton_Click(object sender, EventArgs e)
        {
            if (this.listBox1.SelectedIndex >= 0 && this._result != null)
            {
                string categoryName = _categorys[this.groupComboBox.SelectedIndex];
                string fileName = ((GaugeTemplateItem)this.listBox1.Items[this.listBox1.SelectedIndex]).displayName;

				switch(this._type)
				{
					case ElementSide.Middle:
        		        _lastContainerTemplateCategory = categoryName;
        		        _lastContainerTemplateName = fileName;
						break;
					case ElementSide.End:
        		        _lastRadialTemplateCategory = categoryName;
        		        _lastRadialTemplateName = fileName;
						break;
					case ElementSide.Fill:
        		        _lastLinearTemplateCategory = categoryName;
        		        _lastLinearTemplateName = fileName;
						break;
				}
		        this.DialogResult = DialogResult.OK;
            }
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: Enter triggers OkButton_Click through AcceptButton, and the cancel
		/// button closes with Cancel, so ShowTemplateDialog returns null.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(GaugeTemplateForm));
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.pathLabel = new Label();
			this.resetButton = new Button();
			this.pathButton = new Button();
			this.gaugePanel1Panel = new Panel();
			this.listBox1 = new ListBox();
			this.label2 = new Label();
			this.groupComboBox = new ComboBox();
			this.captionLabel = new Label();
			this.panel1 = new Panel();
			this.hintLabel = new Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			//
			// okButton
			//
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.Location = new Point(352, 297);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(80, 23);
			this.okButton.TabIndex = 7;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new EventHandler(this.OkButton_Click);
			//
			// cancelButton
			//
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Location = new Point(438, 297);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(78, 23);
			this.cancelButton.TabIndex = 8;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			//
			// pathLabel
			//
			this.pathLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.pathLabel.AutoEllipsis = true;
			this.pathLabel.ForeColor = SystemColors.Window;
			this.pathLabel.Location = new Point(8, 279);
			this.pathLabel.Name = "pathLabel";
			this.pathLabel.Size = new Size(376, 15);
			this.pathLabel.TabIndex = 4;
			this.pathLabel.Text = "The Built-in Gallery";
			//
			// resetButton
			//
			this.resetButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.resetButton.Location = new Point(232, 297);
			this.resetButton.Name = "resetButton";
			this.resetButton.Size = new Size(100, 23);
			this.resetButton.TabIndex = 6;
			this.resetButton.Text = "Built-in Gallery";
			this.resetButton.UseVisualStyleBackColor = true;
			this.resetButton.Click += new EventHandler(this.ResetButton_Click);
			//
			// pathButton
			//
			this.pathButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.pathButton.Location = new Point(8, 297);
			this.pathButton.Name = "pathButton";
			this.pathButton.Size = new Size(218, 23);
			this.pathButton.TabIndex = 5;
			this.pathButton.Text = "Change path to the templates folder...";
			this.pathButton.UseVisualStyleBackColor = true;
			this.pathButton.Click += new EventHandler(this.PathButton_Click);
			//
			// gaugePanel1Panel
			//
			this.gaugePanel1Panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.gaugePanel1Panel.BackColor = SystemColors.Window;
			this.gaugePanel1Panel.BorderStyle = BorderStyle.FixedSingle;
			this.gaugePanel1Panel.Location = new Point(266, 37);
			this.gaugePanel1Panel.MinimumSize = new Size(160, 2);
			this.gaugePanel1Panel.Name = "gaugePanel1";
			this.gaugePanel1Panel.Size = new Size(250, 234);
			this.gaugePanel1Panel.TabIndex = 3;
			//
			// listBox1
			//
			this.listBox1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			this.listBox1.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.listBox1.FormattingEnabled = true;
			this.listBox1.IntegralHeight = false;
			this.listBox1.ItemHeight = 16;
			this.listBox1.Location = new Point(5, 25);
			this.listBox1.Name = "listBox1";
			this.listBox1.ScrollAlwaysVisible = true;
			this.listBox1.Size = new Size(238, 228);
			this.listBox1.Sorted = true;
			this.listBox1.TabIndex = 1;
			this.listBox1.MouseDoubleClick += new MouseEventHandler(this.ListBox1_MouseDoubleClick);
			this.listBox1.SelectedIndexChanged += new EventHandler(this.listBox1_SelectedIndexChanged);
			//
			// label2
			//
			this.label2.AutoSize = true;
			this.label2.ForeColor = SystemColors.ControlText;
			this.label2.Location = new Point(5, 6);
			this.label2.Name = "label2";
			this.label2.Size = new Size(138, 13);
			this.label2.TabIndex = 0;
			this.label2.Text = "Select an item from the list:";
			//
			// groupComboBox
			//
			this.groupComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.groupComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.groupComboBox.FormattingEnabled = true;
			this.groupComboBox.Location = new Point(326, 8);
			this.groupComboBox.MaxDropDownItems = 12;
			this.groupComboBox.Name = "groupComboBox";
			this.groupComboBox.Size = new Size(190, 21);
			this.groupComboBox.TabIndex = 1;
			this.groupComboBox.SelectionChangeCommitted += new EventHandler(this.groupComboBox_SelectionChangeCommitted);
			this.groupComboBox.SelectedIndexChanged += new EventHandler(this.groupComboBox_SelectedIndexChanged);
			//
			// captionLabel
			//
			this.captionLabel.ForeColor = SystemColors.Window;
			this.captionLabel.Location = new Point(272, 12);
			this.captionLabel.Name = "captionLabel";
			this.captionLabel.Size = new Size(52, 15);
			this.captionLabel.TabIndex = 0;
			this.captionLabel.Text = "Theme*";
			this.captionLabel.TextAlign = ContentAlignment.TopCenter;
			//
			// panel1
			//
			this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			this.panel1.BackColor = Color.FromArgb(188, 199, 216);
			this.panel1.BorderStyle = BorderStyle.FixedSingle;
			this.panel1.Controls.Add(this.listBox1);
			this.panel1.Controls.Add(this.label2);
			this.panel1.Location = new Point(8, 11);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(250, 260);
			this.panel1.TabIndex = 2;
			//
			// hintLabel
			//
			this.hintLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.hintLabel.ForeColor = SystemColors.Window;
			this.hintLabel.Location = new Point(382, 279);
			this.hintLabel.Name = "hintLabel";
			this.hintLabel.Size = new Size(130, 15);
			this.hintLabel.TabIndex = 9;
			this.hintLabel.Text = "*themes are subfolders";
			this.hintLabel.TextAlign = ContentAlignment.TopCenter;
			//
			// GaugeTemplateForm
			//
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = Color.FromArgb(53, 72, 105);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(524, 329);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.pathLabel);
			this.Controls.Add(this.groupComboBox);
			this.Controls.Add(this.captionLabel);
			this.Controls.Add(this.resetButton);
			this.Controls.Add(this.gaugePanel1Panel);
			this.Controls.Add(this.pathButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.hintLabel);
			this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.MinimumSize = new Size(540, 367);
			this.Name = "LoadTemplateForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Show;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Load Template";
			this.Shown += new EventHandler(this.LoadTemplateForm_Shown);
			this.FormClosed += new FormClosedEventHandler(this.LoadTemplateForm_FormClosed);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
