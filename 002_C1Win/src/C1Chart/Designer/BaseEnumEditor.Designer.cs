using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;

namespace C1.Win.C1Chart.Designer
{
    public abstract class BaseEnumEditor : System.Drawing.Design.UITypeEditor
    {
        protected abstract string[] GetStrings(System.ComponentModel.ITypeDescriptorContext context);
        protected abstract string stringFromObject(object value);
        protected abstract object objectFromString(string value);
        private System.Windows.Forms.Design.IWindowsFormsEditorService m_edSvc;

        protected BaseEnumEditor() : base() {}
        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) 
        {
            if (context != null && context.Instance != null)
                return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
            return base.GetEditStyle(context);
        }
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
            if (context == null || provider == null) return value;
            m_edSvc = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));

            if (m_edSvc == null)	return value;

            ListBox lb = new ListBox();
            lb.IntegralHeight = false;
            lb.Click += new System.EventHandler(this.OnListBoxClick);
            lb.BorderStyle = BorderStyle.None;
            // get the item names

            string[] strs = GetStrings(context);


            lb.Items.AddRange(strs);
            int prefHeight = lb.PreferredHeight + lb.ItemHeight / 2;
            if (prefHeight < lb.ClientSize.Height)
                lb.ClientSize = new System.Drawing.Size(lb.ClientSize.Width, prefHeight);


            int index = -1;
            string s = stringFromObject(value);
            if (s != null)
            {
                index = lb.Items.IndexOf(s);
            }
            if (index > -1)
            {
                lb.SelectedIndex = index;
            }
            m_edSvc.DropDownControl(lb);
            m_edSvc = null;
            object ret = lb.SelectedItem;
            if (ret == null) return value;
            ret = objectFromString((string)lb.Items[lb.SelectedIndex]);
            if (ret == null) return value;
            return ret;
        }

        private void OnListBoxClick(object sender, System.EventArgs e) 
        { 
            m_edSvc.CloseDropDown();
        }
    }
}
