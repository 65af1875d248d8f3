/*
 * Keeps a designer PropertyValue holding a C1ZoomUnit in step with the bindable Type, Value and
 * IsValueEnabled properties. When the DataContext becomes a PropertyValue, the control subscribes
 * to its changes and UpdateControl copies the unit into _type and _value, then raises
 * notifications. When the UI sets Type or Value, UpdateValue builds a new C1ZoomUnit from those
 * two fields and writes it back. UpdateControl sets the fields directly rather than through the
 * setters, so a refresh does not write the value back again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using FennoRa;
using Microsoft.Windows.Design.PropertyEditing;
using System.ComponentModel.Design;

namespace C1.Design
{
    /// <summary>
    /// Interaction logic for ZoomEditorControl.xaml
    /// </summary>
    public partial class ZoomEditorControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the ZoomEditorControl class.
        /// </summary>
        public ZoomEditorControl()
        {
            this.InitializeComponent();
            // Subscribed in the constructor, before any DataContext arrives, so the first
            // PropertyValue assignment is seen.
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.OnDataContextChanged);
        }

        /// <summary>
        /// Gets the list of available C1ZoomUnitTypes.
        /// </summary>
        public IEnumerable<C1ZoomUnitType> Types
        {
            get
            {
                yield return C1ZoomUnitType.Fill;
                yield return C1ZoomUnitType.OneItem;
                yield return C1ZoomUnitType.Pixel;
            }
        }

        /// <summary>
        /// Gets or sets C1ZoomUnitType.
        /// </summary>
        public C1ZoomUnitType Type
        {
            get
            {
                return this._type;
            }

            set
            {
                this._type = value;
                // IsValueEnabled is derived from _type, so bindings to it are told here;
                // UpdateValue then pushes the new kind of unit.
                this.RaisePropertyChanged("IsValueEnabled");
                this.UpdateValue();
            }
        }

        /// <summary>
        /// Gets or sets string value.
        /// </summary>
        public string Value
        {
            get
            {
                // For Fill or OneItem the text shows empty, but _value is kept, so switching back
                // to Pixel restores the last number.
                return this._type == C1ZoomUnitType.Pixel ? this._value : string.Empty;
            }

            set
            {
                this._value = value;
                this.UpdateValue();
            }
        }

        /// <summary>
        /// Gets value indicates whether value is enabled.
        /// </summary>
        public bool IsValueEnabled
        {
            get { return this._type == C1ZoomUnitType.Pixel; }
        }

        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Occurs when property changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        /// <summary>
        /// Defaults used until a PropertyValue is supplied: Pixel with the text "1".
        /// </summary>
        private string _value = "1";
        private C1ZoomUnitType _type = C1ZoomUnitType.Pixel;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var pv = this.DataContext as PropertyValue;
            if (pv != null)
            {
                // Later edits to the property, made from outside this control, refresh the fields
                // through OnPropertyChanged.
                pv.PropertyChanged += new PropertyChangedEventHandler(this.OnPropertyChanged);
            }

            this.UpdateControl();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.UpdateControl();
        }

        private void UpdateControl()
        {
            var pv = this.DataContext as PropertyValue;
            if (pv != null)
            {
                C1ZoomUnit zoom = (C1ZoomUnit)pv.Value;
                this._type = zoom.Type;
                // Formatted with the invariant culture so UpdateValue's invariant parse reads it
                // back, e.g. 1.5 becomes "1.5" in every locale.
                this._value = zoom.Value.ToString(CultureInfo.InvariantCulture.NumberFormat);
                this.RaisePropertyChanged("Type");
                this.RaisePropertyChanged("Value");
                this.RaisePropertyChanged("IsValueEnabled");
            }
        }

        private void UpdateValue()
        {
            var pv = this.DataContext as PropertyValue;
            if (pv != null)
            {
                if (this._type == C1ZoomUnitType.Pixel)
                {
                    double dbl;
                    // Accepts thousands separators, e.g. "1,250.5" parses to 1250.5; text that
                    // fails to parse leaves pv.Value unchanged.
                    if (double.TryParse(this._value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dbl))
                    {
                        pv.Value = new C1ZoomUnit(dbl);
                    }
                }
                else if (this._type == C1ZoomUnitType.Fill)
                {
                    pv.Value = C1ZoomUnit.Fill;
                }
                else
                {
                    // Any type other than Pixel or Fill is written as OneItem.
                    pv.Value = C1ZoomUnit.OneItem;
                }
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
