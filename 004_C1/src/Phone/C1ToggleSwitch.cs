using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;


namespace C1.Phone
{
    /// <summary>
    /// Represents switches that toggle between two different modes
    /// </summary>
    public class C1ToggleSwitch : CheckBox
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public C1ToggleSwitch() : base()
        {
            // The style key points template lookup at this type, so the switch gets its own look
            // instead of the inherited CheckBox one.
            this.DefaultStyleKey = typeof(C1ToggleSwitch);
        }
    }
}
