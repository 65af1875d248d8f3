/*
 * Exposes a WPF date picker to UI Automation clients as a combo box that supports the Value and
 * ExpandCollapse patterns. The owner is held as dynamic, so IsReadOnly, Text and IsDropDownOpen
 * are bound at run time on whatever element was passed in. GetPattern hands back the peer itself
 * for both patterns, routing value reads and writes to the owner and expand or collapse requests
 * to IsDropDownOpen.
 */
namespace FennoRa.Automation
{
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Automation.Provider;

    public class C1DatePickerAutomationPeer : FrameworkElementAutomationPeer, IValueProvider, IExpandCollapseProvider
    {
        /// <summary>
        /// Same element the base peer owns, kept as dynamic so its date picker members can be used
        /// without a compile-time type.
        /// </summary>
        private dynamic _owner;

        public C1DatePickerAutomationPeer(FrameworkElement owner) : base(owner)
        {
            _owner = owner;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.ComboBox;
        }

        protected override string GetClassNameCore()
        {
            return ((string)_owner.GetType().Name);
        }

        #region IValueProvider
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Value || patternInterface == PatternInterface.ExpandCollapse)
            {
                return this;
            }
            return base.GetPattern(patternInterface);
        }

        #region AutomationPeer overrides

        protected override string GetLocalizedControlTypeCore()
        {
            return ("date picker");
        }


        /// <summary>
        /// Falls back in order: the base name, then the labeling element's name, then the owner's
        /// ToString text.
        /// </summary>
        protected override string GetNameCore()
        {
            var name = base.GetNameCore();

            if (string.IsNullOrEmpty(name))
            {
                var labeledBy = GetLabeledByCore();
                if (labeledBy != null)
                {
                    name = labeledBy.GetName();
                }
                if (string.IsNullOrEmpty(name))
                {
                    name = DatePicker.ToString();
                }
            }
            return (name);
        }

        #endregion

        #endregion


        protected dynamic DatePicker
        {
            get
            {
                return (_owner);
            }
        }


        /// <summary>
        /// Virtual so a subclass can change the read-only rule; both IValueProvider.IsReadOnly and
        /// the SetValue guard read it.
        /// </summary>
        protected virtual bool IsReadOnly
        {
            get
            {
                return (DatePicker.IsReadOnly);
            }
        }


        #region IValueProvider

        bool IValueProvider.IsReadOnly
        {
            get
            {
                return (IsReadOnly);
            }
        }


        /// <summary>
        /// The string goes to Text unparsed, so the control itself decides how to interpret it.
        /// </summary>
        public void SetValue(string value)
        {
            if (IsReadOnly)
            {
                throw new ElementNotEnabledException();
            }
            DatePicker.Text = value;
        }


        /// <summary>
        /// Uses ToString, the same text GetNameCore falls back to, rather than reading Text.
        /// </summary>
        public string Value
        {
            get
            {
                return DatePicker.ToString();
            }
        }
        #endregion IValueProvider



        #region IExpandCollapseProvider
        public void Collapse()
        {
            DatePicker.IsDropDownOpen = false;
        }


        public void Expand()
        {
            DatePicker.IsDropDownOpen = true;
        }


        /// <summary>
        /// Only two states are reported, because the open flag is a plain true or false.
        /// </summary>
        public ExpandCollapseState ExpandCollapseState
        {
            get
            {
                return ((DatePicker.IsDropDownOpen ? ExpandCollapseState.Expanded : ExpandCollapseState.Collapsed));
            }
        }

        #endregion IExpandCollapseProvider
    }

}
