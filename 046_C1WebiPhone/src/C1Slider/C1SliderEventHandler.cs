namespace C1.Web.iPhone.C1Slider
{
    /// <summary>
    /// C1Slider EventHandler
    /// </summary>
    public delegate void C1SliderEventHandler(object sender, C1SliderEventArgs e);

     /// <summary>
     /// Event args for C1Slider
     /// </summary>
    public class C1SliderEventArgs : System.EventArgs
    {
        private C1Slider _owner;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Owner">The slider that raised the event.</param>
        public C1SliderEventArgs(C1Slider Owner)
        {
            // Handlers read the current value and other settings through Owner. The arguments
            // carry no copy of their own.
            _owner = Owner;
        }

        /// <summary>
        /// C1Slider Owner
        /// </summary>
        public C1Slider Owner
        {
            get { return _owner; }
        }
    }
}
