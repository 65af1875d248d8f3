/*
 * Lets toolbar code raise a control's click and request a named visual state.
 */
using System.Windows;

namespace FennoRa.Toolbar
{
    internal interface IC1ToolbarControl
    {       
        void FireClick();
        void ChangeState(string state);
    }
}
