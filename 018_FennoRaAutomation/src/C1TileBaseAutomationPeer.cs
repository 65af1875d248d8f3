using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
namespace FennoRa.Automation
{
    public class C1TileBaseAutomationPeer : FrameworkElementAutomationPeer, IInvokeProvider
    {
        /// <summary>
        /// Held as dynamic so the peer can call members of any tile type, such as IsEnabled and
        /// AutomationTileBaseClick, resolved at run time.
        /// </summary>
        private dynamic _owner;

        /// <summary>
        /// Creates a new instance of the C1TileBaseAutomationPeer class.
        /// </summary>
        public C1TileBaseAutomationPeer(FrameworkElement owner) : base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Identifies the current control type
        /// </summary>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Button;
        }

        /// <summary>
        /// Returns the type name of the control
        /// </summary>
        protected override string GetClassNameCore()
        {
            // Reports the runtime type name, so derived tiles show their own class name.
            return _owner.GetType().Name;
        }

        /// <summary>
        /// Returns a value, which represents the Invoke type of Pattern
        /// </summary>
        public override object GetPattern(PatternInterface patternInterface)
        {
            // Only the Invoke pattern is answered by this peer; every other pattern is left to the
            // base class.
            if (patternInterface == PatternInterface.Invoke)
                return this;
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Gets the localized control type
        /// </summary>
        protected override string GetLocalizedControlTypeCore()
        {
            return "tile";
        }

        /// <summary>
        /// Gets the control name
        /// </summary>
        protected override string GetNameCore()
        {
            // Order of name sources: explicit automation name, then the labeling element's name,
            // then the tile's ToString as last resort.
            string name = base.GetNameCore();
            if (string.IsNullOrEmpty(name))
            {
                AutomationPeer lblPeer = GetLabeledByCore();
                if (lblPeer != null)
                {
                    name = lblPeer.GetName();
                }
              
                if (string.IsNullOrEmpty(name))
                {
                    name =Tile.ToString();
                }
            }
            return name;
        }

        /// <summary>
        /// Gets the tile element
        /// </summary>
        protected dynamic Tile
        {
            get { return _owner; }
        }

        public void Invoke()
        {
            if (!Tile.IsEnabled)
                throw new ElementNotEnabledException();
            // Clicks from automation are queued to the UI dispatcher rather than run inline; a
            // disabled tile throws before anything is queued.
            base.Dispatcher.BeginInvoke(() => Tile.AutomationTileBaseClick());
        }

    }
}
