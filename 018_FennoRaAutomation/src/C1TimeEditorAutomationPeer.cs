using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FennoRa.Automation
{
    /// <summary>
    /// Automation peer exposes the C1TimeEditor control's UI to Microsoft UI Automation.
    /// </summary>
    public class C1TimeEditorAutomationPeer : FrameworkElementAutomationPeer, IRangeValueProvider, IValueProvider
    {
        /// <summary>
        /// The owner is held as object and reached through dynamic binding, so a missing member
        /// fails at run time rather than at compile time.
        /// </summary>
        private object _owner;

        /// <summary>
        /// Initializes an instance of the <see cref="C1TimeEditorAutomationPeer"/> class.
        /// </summary>
        /// <param name="owner">The object that is associated with this peer.</param>
        public C1TimeEditorAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Returns the control type for the peer.
        /// </summary>
        /// <returns>Returns the control type for the peer.</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        /// <summary>
        /// Gets the class name of peer associated with element.
        /// </summary>
        /// <returns>Class name of owner.</returns>
        protected override string GetClassNameCore()
        {
            // The runtime type name is reported, so a subclass of the editor shows its own class
            // name.
            return ((dynamic)_owner).GetType().Name;
        }

        /// <summary>
        /// Returns the object that supports the specified control pattern.
        /// </summary>
        /// <param name="patternInterface">Specifies the control pattern.</param>
        /// <returns>This peer if the specified interface is supported.</returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // This peer serves both RangeValue and Value. That is why both interfaces define an
            // explicit IsReadOnly, and both map to the same property.
            if ((patternInterface == PatternInterface.RangeValue)
                || (patternInterface == PatternInterface.Value))
            {
                return this;
            }

            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Gets a human readable name of the control type.
        /// </summary>
        /// <returns>Control type.</returns>
        protected override string GetLocalizedControlTypeCore()
        {
            return "time editor";
        }

        /// <summary>
        /// Gets the name of the automation element.
        /// </summary>
        /// <returns>A human-readable string that contains the element name.</returns>
        protected override string GetNameCore()
        {
            string name = base.GetNameCore();
            if (string.IsNullOrEmpty(name))
            {
                // If no name is set, the name comes first from a labelling element and then from
                // the owner's ToString text, so clients never get an empty name unless that text
                // is empty.
                AutomationPeer labeled = GetLabeledByCore();
                if (labeled != null)
                {
                    name = labeled.GetName();
                }

                if (string.IsNullOrEmpty(name))
                {
                    name = TimeEditor.ToString();
                }
            }

            return name;
        }

        /// <summary>
        /// Gets the instance of the <see cref="C1TimeEditor"/> class.
        /// </summary>
        protected object TimeEditor
        {
            get
            {
                return _owner;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the time editor is read-only.
        /// </summary>
        protected virtual bool IsReadOnly
        {
            get
            {
                return ((dynamic)TimeEditor).IsReadOnly;
            }
        }

        #region IRangeValueProvider

        bool IRangeValueProvider.IsReadOnly
        {
            get
            {
                return IsReadOnly;
            }
        }

        /// <summary>
        /// Gets the amount that the UI Automation client Value property changes with a large change, such as a PAGE DOWN or PAGE UP key press.
        /// </summary>
        public double LargeChange
        {
            // Page keys and arrow keys both report the editor's single Increment, so LargeChange
            // and SmallChange always match.
            get { return ((dynamic)TimeEditor).Increment.TotalMilliseconds; }
        }

        /// <summary>
        /// Gets the maximum value of a range.
        /// </summary>
        public double Maximum
        {
            get { return ((dynamic)TimeEditor).Maximum.TotalMilliseconds; }
        }

        /// <summary>
        /// Gets the minimum value of a range.
        /// </summary>
        public double Minimum
        {
            get { return ((dynamic)TimeEditor).Minimum.TotalMilliseconds; }
        }

        /// <summary>
        /// Sets the value of the time editor.
        /// </summary>
        /// <param name="value">The value to set.</param>
        public void SetValue(double value)
        {
            // Only the enabled state is checked here. Unlike the string overload, this path does
            // not consult IsReadOnly.
            if (!IsEnabled())
            {
                throw new ElementNotEnabledException();
            }

            // The numeric value is taken as milliseconds, matching Minimum, Maximum and Value, so
            // 1500 becomes 00:00:01.5.
            TimeSpan ts = TimeSpan.FromMilliseconds(value);
            // The bounds are compared as TimeSpan values through dynamic binding, not as
            // milliseconds. A value outside them throws rather than being clamped, and the editor
            // is left unchanged.
            if (ts < ((dynamic)TimeEditor).Minimum || ts > ((dynamic)TimeEditor).Maximum)
            {
                throw new ArgumentOutOfRangeException("value");
            }

            ((dynamic)TimeEditor).Value = ts; 
        }

        /// <summary>
        /// Gets the amount that the UI Automation client Value property changes with a small change, such as a keyboard arrow key press or mouse wheel movement.
        /// </summary>
        public double SmallChange
        {
            get { return ((dynamic)TimeEditor).Increment.TotalMilliseconds; }
        }

        /// <summary>
        /// Gets the value of the time editor.
        /// </summary>
        /// <value>The TimeEditor.Value property value converted to <see cref="double"/>.</value>
        public double Value
        {
            get
            {
                // Value may be null when the editor allows null. A null value is reported to range
                // clients as 0.0, which cannot be told apart from a real zero span.
                TimeSpan? ts = (TimeSpan?)((dynamic)TimeEditor).Value;
                return ts != null ? ts.Value.TotalMilliseconds : 0.0;
            }
        }

        #endregion

        #region IValueProvider

        bool IValueProvider.IsReadOnly
        {
            get
            {
                return IsReadOnly;
            }
        }

        /// <summary>
        /// Sets the value of the control.
        /// </summary>
        /// <param name="value">The value to set. The value must be acceptable for the <see cref="C1TimeEditor"/>.Value property.</param>
        public void SetValue(string value)
        {
            // A read-only editor rejects text input with ElementNotEnabledException, the same
            // exception a disabled element gets on the numeric path.
            if (IsReadOnly)
            {
                throw new ElementNotEnabledException();
            }

            // Null or empty text clears the value only when AllowNull is set. Otherwise it falls
            // through to TryParse, which fails and throws ArgumentException.
            if (string.IsNullOrEmpty(value) && ((dynamic)TimeEditor).AllowNull)
            {
                ((dynamic)TimeEditor).Value = null; 
            }
            else
            {
                TimeSpan ts;
                // Text must parse as a TimeSpan, for example "01:30:00". No range check is made on
                // this path, so bounds are left to the editor's Value setter.
                if (TimeSpan.TryParse(value, out ts))
                {
                    ((dynamic)TimeEditor).Value = ts;
                }
                else
                {
                    throw new ArgumentException("Value of TimeSpan type expected.");
                }
            }
        }

        /// <summary>
        /// Gets the value of the control.
        /// </summary>
        /// <returns>The value of the C1TimeEditor.Value property converted into <see cref="string"/> representation.</returns>
        string IValueProvider.Value
        {
            get
            {
                object value = ((dynamic)TimeEditor).Value;
                // A null value is reported as an empty string, so reading it and passing it back
                // to SetValue(string) round-trips only when AllowNull is set.
                return value != null ? value.ToString() : string.Empty;
            }
        }

        #endregion
    }
}
