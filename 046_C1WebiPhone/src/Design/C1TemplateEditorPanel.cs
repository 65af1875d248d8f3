/*
 * Shows one template property of a designed object as editable markup in a Windows Forms panel,
 * and writes edits back to that property. The text is loaded on construction and whenever
 * InspectedObject is set. Loading reads the property by reflection, instantiates the template into
 * a temporary naming-container panel, persists each child control to markup through the designer
 * host, and strips designer mapid attributes. Ctrl+S or Save parses the text back into a template
 * and assigns it through the property descriptor, but only when the text box reports edits; Escape
 * or Reset reloads from the object.
 */
using System;
using System.Text;
using System.Windows.Forms;
using C1.Web.iPhone.Design;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.Design;
using System.ComponentModel.Design;

namespace C1.Web.iPhone.Design
{
    /// <summary>
    /// This panel allows for direct template editing.
    /// </summary>
    [ToolboxItem(false)]
    public class C1TemplateEditorPanel : Panel
    {
        /// <summary>
        /// Its Modified flag drives both the "(*)" marker on the label and whether Save writes
        /// anything back.
        /// </summary>
        private TextBox _textBoxTemplateCode;
        private Label label;
        private object _inspectedObject;
        private string _templatePropertyName;
        private IDesignerHost _designerHost;

        public object InspectedObject
        {
            get
            {
                return _inspectedObject;
            }
            set
            {
                _inspectedObject = value;
                // The property named at construction must exist on the new object too, because
                // GetTemplateContent looks it up by that name.
                _textBoxTemplateCode.Text = GetTemplateContent();
            }
        }
        public C1TemplateEditorPanel(object inspectedObject, string templatePropertyName, IDesignerHost host)
        {
            _inspectedObject = inspectedObject;
            _templatePropertyName = templatePropertyName;
            _designerHost = host;


            label = new Label();            
            label.Text = templatePropertyName + ":";
            label.Dock = DockStyle.Top;
            label.Height = 18;

            _textBoxTemplateCode = new TextBox();
            _textBoxTemplateCode.Multiline = true;            
            _textBoxTemplateCode.Dock = DockStyle.Top;
            _textBoxTemplateCode.Text = GetTemplateContent();
            // Clearing Modified after the initial load means the label shows no marker and Save
            // does nothing until the user actually types.
            _textBoxTemplateCode.Modified = false;
            _textBoxTemplateCode.Height = 162;

            _textBoxTemplateCode.KeyDown += new KeyEventHandler(_textBoxTemplateCode_KeyDown);
            _textBoxTemplateCode.ModifiedChanged += new EventHandler(_textBoxTemplateCode_ModifiedChanged);

            _textBoxTemplateCode.ScrollBars = ScrollBars.Both;
            this.Controls.Add(_textBoxTemplateCode);            

            // The label is added after the text box so that, with both docked to the top, it is
            // laid out first and appears above the editor.
            this.Controls.Add(label);
            // 180 is the label's 18 plus the text box's 162, although Fill docking then sizes the
            // panel to its parent.
            this.Height = 180;
            this.Dock = DockStyle.Fill;

        }

        /// <summary>
        /// Fires on each flip of Modified, including the resets done by Reset and
        /// SaveTemplateContent, so the marker disappears after saving or reverting.
        /// </summary>
        void _textBoxTemplateCode_ModifiedChanged(object sender, EventArgs e)
        {            
            if (_textBoxTemplateCode.Modified)
            {
                label.Text = "(*) " + _templatePropertyName + ":";
            }
            else
            {
                label.Text = _templatePropertyName + ":";
            }            
        }

        private void _textBoxTemplateCode_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape throws away unsaved edits by reloading from the object; only Ctrl+A and
            // Ctrl+S are handled among Ctrl combinations.
            if (e.KeyCode == Keys.Escape)
            {
                Reset();
            }
            else if (e.Control)
            {
                switch(e.KeyCode)
                {
                    case Keys.A:
                        _textBoxTemplateCode.SelectAll();
                        break;
                    case Keys.S:
                        Save();
                        break;
                }
            }
        }

        private string GetTemplateContent()
        {
            // A null or non-template property value yields an empty editor rather than an error.
            object template = _inspectedObject.GetType().GetProperty(_templatePropertyName).GetValue(_inspectedObject, null);

            if (template != null && template is ITemplate)
            {
                return GetTemplateContent((ITemplate)template);
            }

            return "";
        }

        internal class DesignerPanel : System.Web.UI.WebControls.Panel, INamingContainer
        {
            public DesignerPanel()
            {
            }
        }

        private string GetTemplateContent(ITemplate template)
        {
            DesignerPanel templatePanel = new DesignerPanel();
            templatePanel.ID = "_itemplate";
            // The template is instantiated before the host check, so without a designer host the
            // controls are built, discarded and an empty string is returned.
            template.InstantiateIn(templatePanel);

            if (_designerHost == null)
            {
                return "";
            }

            StringBuilder sb = new StringBuilder(1024);

            foreach (System.Web.UI.Control c in templatePanel.Controls)
            {
                sb.Append(ControlPersister.PersistControl(c, _designerHost));
            }

            string result = sb.ToString();
            // Removes each mapid attribute together with its leading space, so <x
            // __designer:mapid="1"> becomes <x>.
            System.Text.RegularExpressions.Regex mapIdRegex = new System.Text.RegularExpressions.Regex(" __designer:mapid=\"[^\"]*\"");
            result = mapIdRegex.Replace(result, "");

            return result;
        }
        internal void Reset()
        {
            if (_textBoxTemplateCode != null)
            {
                _textBoxTemplateCode.Text = GetTemplateContent();
                _textBoxTemplateCode.Modified = false;
            }
        }

        internal void Save()
        {
            if (_textBoxTemplateCode != null)
            {
                if (_textBoxTemplateCode.Modified)
                {
                    SaveTemplateContent();
                }
            }
        }

        private void SaveTemplateContent()
        {
            try
            {
                // A parse failure jumps to the catch, leaving Modified set so the unsaved marker
                // stays visible.
                ITemplate template = ControlParser.ParseTemplate(_designerHost, _textBoxTemplateCode.Text);
                PropertyDescriptor templateProperty = TypeDescriptor.GetProperties(_inspectedObject)[_templatePropertyName];
                // A null parse result is not assigned, yet Modified is still cleared below.
                if (template != null)
                {
                    templateProperty.SetValue(_inspectedObject, template);
                }
                _textBoxTemplateCode.Modified = false;
            }
            catch (Exception ex)
            {
                // Errors are reported to the user rather than rethrown, so the panel stays usable.
                MessageBox.Show("Can't save template content because of error: " + ex.Message);
            }
        }
    }
}
