using System;
using System.Windows;
using System.Windows.Automation.Peers;

namespace FennoRa
{
    /// <summary>
    /// Creates the UI automation peers of the controls. The peers live in the optional
    /// FennoRa.Automation assembly, as FennoRa.Automation.&lt;control type name&gt;AutomationPeer;
    /// when it is not deployed the controls fall back to the default peers.
    /// </summary>
    public static class AutomationPeerFactory
    {
        internal const string AutomationAssemblyName = "FennoRa.Automation";

        /// <summary>
        /// Creates the peer of <paramref name="owner"/> for its control type, or returns null
        /// when there is none.
        /// </summary>
        public static AutomationPeer CreateAutomationPeer(FrameworkElement owner, Type type)
        {
            return CreateAutomationPeer(owner, type, type.Name);
        }

        /// <summary>
        /// Creates the peer of <paramref name="owner"/> named after <paramref name="name"/> (for
        /// parts whose peer is not named after their type), or returns null when there is none.
        /// </summary>
        public static AutomationPeer CreateAutomationPeer(FrameworkElement owner, Type type, string name)
        {
            Type peerType = Type.GetType(string.Format("{0}.{1}AutomationPeer, {0}", AutomationAssemblyName, name), false);
            if (peerType == null || !typeof(AutomationPeer).IsAssignableFrom(peerType))
            {
                return null;
            }
            return (AutomationPeer)Activator.CreateInstance(peerType, owner);
        }

        /// <summary>
        /// Creates the peer of <paramref name="owner"/> for its control type, whose constructor also
        /// takes the control that hosts the part (a calendar's day slot and its calendar), or returns
        /// null when there is none.
        /// </summary>
        public static AutomationPeer CreateAutomationPeer(FrameworkElement owner, Type type, System.Windows.Controls.Control host)
        {
            Type peerType = Type.GetType(string.Format("{0}.{1}AutomationPeer, {0}", AutomationAssemblyName, type.Name), false);
            if (peerType == null || !typeof(AutomationPeer).IsAssignableFrom(peerType))
            {
                return null;
            }
            return (AutomationPeer)Activator.CreateInstance(peerType, owner, host);
        }
    }
}
