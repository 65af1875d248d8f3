using System;
using System.Runtime.InteropServices;

namespace C1.Web.iPhone.C1TabBarController
{
    /// <summary>
    /// Provides data for the C1TabSelectionChanged event.
    /// </summary>
    [Serializable]
    [ComVisible(true)]
    public class C1SelectedIndexChangedEventArgs
    {
        #region ** fields
        /// <summary>
        /// Represents the index of the selected tab.
        /// </summary>
        public readonly int SelectedIndex;
        #endregion ** fields

        #region ** constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="C1SelectedIndexChangedEventArgs"/> class.
        /// </summary>
        /// <param name="selectedIndex">The index of the selected <see cref="C1TabBarItem"/>.</param>
        public C1SelectedIndexChangedEventArgs(int selectedIndex)
            : base()
        {
            // Read-only after construction, so handlers cannot change the reported index.
            this.SelectedIndex = selectedIndex;
        }
        #endregion ** constructor
    }
}
