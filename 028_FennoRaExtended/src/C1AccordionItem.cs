using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace FennoRa.Extended
{
    /// <summary>
    /// Represents a C1AccordionItem control.
    /// </summary>
    public class C1AccordionItem : C1Expander
    {



        #region Control Overrides

        /// <summary>
        /// This field hides the base class's cached peer, so this item keeps its own peer built for
        /// C1AccordionItem rather than C1Expander.
        /// </summary>
        private System.Windows.Automation.Peers.AutomationPeer _peer;

        /// <summary>
        /// Overrides the expander's peer creation; the base is only used when the factory returns
        /// null.
        /// </summary>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            if (_peer == null)
            {
                _peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1AccordionItem));
            }

            return _peer ?? base.OnCreateAutomationPeer();
        }



        #region Action Zones

        //Places for user to add inside template reactions
        //Do not remove this regions!

        private void OnAfterApplyTemplate()
        {
        }

        #endregion
        #endregion


        #region events


        #endregion
        #region dependency properties


        #endregion

        /// <summary>
        /// Initialize a new instance of C1AccordionItem.
        /// </summary>
        public C1AccordionItem()
        {
            DefaultStyleKey = typeof(C1AccordionItem);
        }
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes 
        /// (such as a rebuilding layout pass) call <see cref="System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, 
        /// this means the method is called just before a UI element displays in an application. 
        /// </summary>
        public override void OnApplyTemplate()
        {

            // Nothing adds to errors in this method, so the check below never fires; template
            // errors of the expander part are thrown by base.OnApplyTemplate itself.
            String errors = String.Empty;

            // The base call finds the expand button and wires its click handler, so the item
            // behaves as an expander without extra parts.
            base.OnApplyTemplate();


            if (!String.IsNullOrEmpty(errors))
            {
                if (this.Template == null)
                {
                    return;
                }
                else if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture, "Template cannot be applied to C1AccordionItem.\nDetails: {0}", errors));
                }
            }


            //Action after applying template
            this.OnAfterApplyTemplate();
        }




    }
}
