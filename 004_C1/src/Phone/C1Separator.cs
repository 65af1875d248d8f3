using System.Text;using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace C1.Phone
{
    public class C1Separator : Control
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Separator"/> class.
        /// </summary>
        public C1Separator()
        {
            // Gets its look from the default style keyed to this type.
            this.DefaultStyleKey = typeof(C1Separator);
        }

        #endregion
    }
}
