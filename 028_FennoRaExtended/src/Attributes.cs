using System;
using System.Windows.Data;

namespace FennoRa.Extended
{
    /// <summary>
    /// Represent a attribute to control BrowsableAttribute
    /// </summary>
    public class BrowsableAttribute : Attribute
    {
        /// <summary>
        /// Gets IsBrowsable of the attribute
        /// </summary>
        public bool Browsable
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowsableAttribute"/> class.
        /// </summary>
        /// <param name="isBrowsable">Initial value of the attribute</param>
        public BrowsableAttribute(bool isBrowsable)
        {
            // Read through the Browsable property when deciding whether a property is shown.
            Browsable = isBrowsable;
        }
    }

    /// <summary>
    /// Represent a attribute to control MinimumAttribute
    /// </summary>
    public class MinimumValueAttribute : Attribute
    {
        /// <summary>
        /// Gets minimum value of the attribute
        /// </summary>
        public double MinimumValue
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MinimumValueAttribute"/> class.
        /// </summary>
        /// <param name="minimumValue">Initial value of the attribute</param>
        public MinimumValueAttribute(double minimumValue)
        {
            // MinimumValue and MaximumValue are independent attributes, and nothing here checks
            // that the minimum does not exceed the maximum.
            MinimumValue = minimumValue;
        }
    }

    /// <summary>
    /// Represent a attribute to control MaximumValueAttribute
    /// </summary>
    public class MaximumValueAttribute : Attribute
    {
        /// <summary>
        /// Gets maximum value of the attribute
        /// </summary>
        public double MaximumValue
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MaximumValueAttribute"/> class.
        /// </summary>
        /// <param name="maximumValue">Initial value of the attribute</param>
        public MaximumValueAttribute(double maximumValue)
        {
            MaximumValue = maximumValue;
        }
    }

    /// <summary>
    /// Represent a attribute to control EditorAttribute
    /// </summary>
    public class EditorAttribute : Attribute
    {
        /// <summary>
        /// Gets editor of the attribute
        /// </summary>
        public Type Editor
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets an instance of ITypeEditorControl
        /// </summary>
        public ITypeEditorControl EditorInstance
        {
            get
            {
                try
                {
                    // Any failure while creating the editor, including a null Editor, is swallowed
                    // and returns null, so callers must check for null.
                    return Editor.New<ITypeEditorControl>();
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EditorAttribute"/> class.
        /// </summary>
        /// <param name="editor">Initial value of the attribute</param>
        public EditorAttribute(Type editor)
        {
            Editor = editor;
        }
    }

    /// <summary>
    /// Represent a attribute to control PropertyBindingAttribute
    /// </summary>
    [CLSCompliant(false)]
    public class PropertyBindingAttribute : Attribute
    {
        /// <summary>
        /// Gets PropertyBinding of the attribute
        /// </summary>
        public Binding PropertyBinding
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyBindingAttribute"/> class.
        /// </summary>
        /// <param name="binding">Initial value of the attribute</param>
        public PropertyBindingAttribute(Binding binding)
        {
            // The same Binding object is returned to every reader of PropertyBinding and is not
            // copied.
            PropertyBinding = binding;
        }
    }
}
