using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Represents the widgets of a form field
    /// </summary>
    public class FormField
    {
        /// <summary>
        /// The widget of the form field
        /// </summary>
        public Control FieldControl
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets the name of the form field.
        /// </summary>
        public string FieldName
        {
            get
            {
                // The name is worked out from the widget's annotation dictionary on every read, so
                // Annotation must be assigned first.
                return AnnotationHelper.GetFieldFullName(this.Annotation);
            }
        }

        /// <summary>
        /// Gets the value of the field.
        /// </summary>
        public Object Value
        {
            get
            {
                // Selector is checked first, so list and combo widgets report their selected item
                // rather than any text.
                if (this.FieldControl is Selector)
                {
                    var combo = this.FieldControl as Selector;
                    return combo.SelectedItem;
                }
                if (this.FieldControl is TextBox)
                {
                    return (this.FieldControl as TextBox).Text;
                }
                // Returns a nullable bool; it can be null for three-state boxes.
                if (this.FieldControl is CheckBox)
                {
                    return (this.FieldControl as CheckBox).IsChecked;
                }
                // Any other control type reports no value.
                return null;
            }
        }

        internal Dictionary<string, object> Annotation 
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Represents the widgets of a radio button group
    /// </summary>
    public class FormFieldGroup : FormField
    {
        internal FormFieldGroup()
        {
            // Both lists start empty so group members can be appended as widgets are discovered.
            this.FieldControls = new List<Control>();
            this.Annotations = new List<Dictionary<string, object>>();
        }

        /// <summary>
        /// The widgets of the radio button group
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        new public Control FieldControl
        {
            // Hides the base single-control property; a group exposes its members through
            // FieldControls instead. Value still reads the base property.
            get;
            internal set;
        }

        /// <summary>
        /// The widgets of the radio button group
        /// </summary>
        public List<Control> FieldControls {
            get;
            internal set;
        }

        /// <summary>
        /// Runs in parallel with FieldControls, one annotation dictionary per radio widget.
        /// </summary>
        internal List<Dictionary<string, object>> Annotations
        {
            get;
            set;
        }
    }
}
