using System.Windows;
using System.Windows.Automation.Peers;

namespace FennoRa.Automation
{
    /// <summary>
    /// The base of the peers of a flex grid's rows and cells: the grid and the cell panel that hold
    /// the part, and their peers (the grid's and the panel's own, as their elements create them).
    /// </summary>
    public abstract class C1FlexGridPartAutomationPeer : C1AutomationPeer
    {
        protected C1FlexGridPartAutomationPeer(object grid, object panel)
        {
            Grid = grid;
            Panel = panel;
        }

        /// <summary>The grid (held as dynamic, as the other peers hold their owners).</summary>
        protected dynamic Grid { get; private set; }

        /// <summary>The grid panel whose rows and cells the part belongs to.</summary>
        protected dynamic Panel { get; private set; }

        internal C1FlexGridAutomationPeer GridPeer
        {
            get { return UIElementAutomationPeer.CreatePeerForElement((UIElement)Grid) as C1FlexGridAutomationPeer; }
        }

        internal C1FlexGridPanelAutomationPeer PanelPeer
        {
            get { return UIElementAutomationPeer.CreatePeerForElement((UIElement)Panel) as C1FlexGridPanelAutomationPeer; }
        }

        /// <summary>
        /// Rows and cells are no elements of their own: the grid, which holds the keyboard focus for
        /// them, is focused (as an element's peer focuses its owner).
        /// </summary>
        protected override void SetFocusCore()
        {
            ((UIElement)Grid).Focus();
        }
    }
}
