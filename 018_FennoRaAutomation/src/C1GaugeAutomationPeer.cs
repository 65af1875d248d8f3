using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace FennoRa.Automation
{
    public class C1GaugeAutomationPeer : FrameworkElementAutomationPeer, IValueProvider, IRangeValueProvider
    {
        /// <summary>
        /// Held as dynamic so Value, Minimum and Maximum are resolved at run time; an owner without
        /// them fails only when a provider member is called.
        /// </summary>
        dynamic _owner;
        public C1GaugeAutomationPeer(FrameworkElement owner) : base(owner)
        {
            _owner = owner;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        protected override string GetClassNameCore()
        {
            return _owner.GetType().Name;
        }

        /// <summary> 
        /// Obtains the IValueProvider & IRangeValueProvider patterns supported by this element. 
        /// </summary> 
        public override object GetPattern(PatternInterface patternInterface)
        {
            // The Value and RangeValue patterns are both served by this same peer object, and
            // other patterns fall back to the base peer.
            if (patternInterface == PatternInterface.Value)
            {
                return this;
            }
            else if (patternInterface == PatternInterface.RangeValue)
            {
                return this;
            }
            else
            {
                return base.GetPattern(patternInterface);
            }
        }

        void IValueProvider.SetValue(string value)
        {
            // IsReadOnly is true in this class, so both setters throw here unless a subclass
            // overrides it.
            if (IsReadOnly)
            {
                throw new ElementNotEnabledException();
            }
            double val;
            // TryParse uses the current culture, so the accepted decimal separator follows the
            // thread's settings.
            if (double.TryParse(value, out val))
            {
                Gauge.Value = val;
            }            
            else
            {
                throw new ArgumentException("Value of real type expected.");
            }
        }

        string IValueProvider.Value
        {
            // Convert.ToString also formats with the current culture, matching how SetValue
            // parses.
            get { return Convert.ToString(_owner.Value); }
        }

        bool IValueProvider.IsReadOnly
        {
            get { return this.IsReadOnly; }
        }

        // IRangeValueProvider members

        bool IRangeValueProvider.IsReadOnly
        {
            get { return this.IsReadOnly; }
        }

        double IRangeValueProvider.LargeChange
        {
            get
            {
                // A quarter of the range; with Minimum 0 and Maximum 100 this gives 25.
                return (_owner.Maximum - _owner.Minimum) / 4;
            }
        }

        double IRangeValueProvider.Maximum
        {
            get { return _owner.Maximum; }
        }

        double IRangeValueProvider.Minimum
        {
            get { return _owner.Minimum; }
        }

        double IRangeValueProvider.SmallChange
        {
            get
            {
                // A twentieth of the range; for 0 to 100 this gives 5.
                return (_owner.Maximum - _owner.Minimum) / 20;
            }
        }

        double IRangeValueProvider.Value
        {
            get { return _owner.Value; }
        }

        void IRangeValueProvider.SetValue(double value)
        {
            if (IsReadOnly)
            {
                throw new ElementNotEnabledException();
            }
            // The value goes to the gauge unchanged, with no clamping to Minimum or Maximum here.
            Gauge.Value = value;
        }

        protected dynamic Gauge
        {
            get { return _owner; }
        }

        /// <summary>
        /// Override to return false to let clients write values through either pattern.
        /// </summary>
        protected virtual bool IsReadOnly
        {
            get { return true; }
        }
    }
}
