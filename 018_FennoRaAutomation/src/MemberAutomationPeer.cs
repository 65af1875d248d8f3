/*
 * Exposes a WPF member editor to UI Automation as a pane named after its label's text, which
 * clients can invoke to reset the editor's value. The owner is held as dynamic, so its Label,
 * ResetButton and ResetValue are resolved at run time. The label and reset button are dropped from
 * the automation children.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace FennoRa.Automation
{
    public class MemberAutomationPeer : FrameworkElementAutomationPeer, IInvokeProvider
    {
        /// <summary>
        /// Same object as the base Owner, typed dynamic so owner-specific members bind at run time.
        /// </summary>
        dynamic _owner;
        public MemberAutomationPeer(System.Windows.FrameworkElement owner)
            : base(owner)
        {
            _owner = owner;
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // Returning this peer sends Invoke requests to the explicit Invoke below.
            if (patternInterface == PatternInterface.Invoke)
            {
                return this;
            }
            return base.GetPattern(patternInterface);
        }

        protected override System.Collections.Generic.List<AutomationPeer> GetChildrenCore()
        {
            List<AutomationPeer> result = base.GetChildrenCore();
            if (result != null)
            {
                // The index advances only when nothing was removed, because RemoveAt shifts the
                // next child into slot i; removing index 1 moves the old index 2 to 1.
                for (var i = 0; i < result.Count; )
                {
                    var isHide = false;
                    if (result[i] is FrameworkElementAutomationPeer)
                    {
                        var element = ((FrameworkElementAutomationPeer)result[i]).Owner;
                        // Children are matched by reference to the owner's own Label and
                        // ResetButton.
                        if (element == _owner.Label || element == _owner.ResetButton)
                        {
                            result.RemoveAt(i);//hide "Label" control
                            isHide = true;
                        }
                    }

                    if (!isHide)
                    {
                        i++;//next loop
                    }
                }
            }

            return result;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }

        protected override string GetClassNameCore()
        {
            return Owner.GetType().Name;
        }

        protected override string GetNameCore()
        {
            // The label is hidden as a child, but its text still reaches clients as this peer's
            // name.
            return _owner.Label.Text;
        }

        protected override bool IsContentElementCore()
        {
            return true;
        }

        void IInvokeProvider.Invoke()
        {
            _owner.ResetValue();
        }
    }

    public class PropertyBoxAutomationPeer : MemberAutomationPeer
    {
        public PropertyBoxAutomationPeer(System.Windows.FrameworkElement owner)
            : base(owner)
        {
        }
    }

    public class MethodBoxAutomationPeer : MemberAutomationPeer
    {
        public MethodBoxAutomationPeer(System.Windows.FrameworkElement owner)
            : base(owner)
        {
        }
    }
}
