using System;
using System.Linq;
using System.Windows;
using System.Reflection;
using System.ComponentModel;

namespace FennoRa.Extended
{
    /// <summary>
    /// The MethodAttribute indicates that a method have to be viewed as a button.
    /// </summary>
    /// <remarks>
    /// Note that adding MethodAttribute to your class does not force your class to have methods with the name used).
    /// It simply gives you the possibility to create a attribute that refers to a method of your class.
    /// </remarks>
    public class MethodAttribute : MemberAttribute
    {
        /// <summary>
        /// Gets or sets the method parameters.
        /// </summary>
        public Type[] Parameters { get; set; }
        /// <summary>
        /// Gets or sets the method parameter values.
        /// </summary>
        public object[] ParameterValues { get; set; }

        /// <summary>
        /// Gets MethodInfo.
        /// </summary>
        public MethodInfo MethodInfo
        {
            // Matches by name and exact parameter types, so Parameters must equal the method
            // signature or this returns null.
            get
            {
                if (SelectedObject != null)
                    return C1PropertyGrid.GetObjectType(SelectedObject).GetMethod(MemberName, Parameters);
                return null;
            }
        } 

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodAttribute"/> class.
        /// </summary>
        public MethodAttribute()
        {
            // An empty array, not null, so GetMethod selects the parameterless overload by
            // default.
            Parameters = new Type[] { };
        }

        internal MethodAttribute(object SelectedObject, MethodInfo info)
            : this()
        {
            if (info != null)
            {
                DisplayName = MemberName = info.Name;
                Browsable = true;
                Parameters = info.GetParameters().Select(pi => pi.ParameterType).ToArray();
                // One slot per parameter; each value stays null until it is supplied.
                ParameterValues = new Object[Parameters.Count()];
                this.SelectedObject = SelectedObject;
            }
        }

        /// <summary>
        /// Replaces both arrays with the other attribute's references; no copy is made.
        /// </summary>
        internal override void Merge(MemberAttribute attribute)
        {
            base.Merge(attribute);
            var mattr = attribute as MethodAttribute;
            if (mattr != null)
            {
                Parameters = mattr.Parameters;
                ParameterValues = mattr.ParameterValues;
            }
        }
    }
}
