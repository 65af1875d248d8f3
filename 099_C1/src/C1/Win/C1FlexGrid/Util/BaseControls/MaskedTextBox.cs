/*
 * Adds input-mask behaviour to a Windows Forms text box by handing the mask work to one InputMask
 * object, built in the constructor with the box itself. The properties and methods read from or
 * write to that object. The key-press and text-changed overrides ask it first and reach the base
 * handlers only when it returns true. A null result from its GetValidContent counts as invalid
 * input in both GetValidContent and IsValid.
 */
namespace C1.Win.C1FlexGrid.Util.BaseControls
{
    using System.Windows.Forms;

    /// <include file='Doc/BaseControls.MaskedTextBox.uex' path='docs/doc[@for="MaskedTextBox"]/*' />
    public abstract class MaskedTextBox : System.Windows.Forms.TextBox
    {

        #region ** fields

        /// <summary>
        /// The one InputMask owned by this box; every mask member goes through it, so it is created
        /// in the constructor before any of them can run.
        /// </summary>
        private InputMask _mask;        // input mask

        #endregion

        #region ** object model

        /// <include file='Doc/BaseControls.MaskedTextBox.uex' path='docs/doc[@for="MaskedTextBox.MaskedTextBox"]/*' />
        public MaskedTextBox()
        {
            _mask = new InputMask(this);
        }

        #endregion


        #region ** Mask


        /// <include file='Doc/BaseControls.MaskedTextBox.uex' path='docs/doc[@for="MaskedTextBox.Mask"]/*' />
        public string Mask
        {
            get { return _mask.Mask; }
            set
            {
                // Setting the mask it already has returns early and leaves the text alone; a
                // different mask empties Text, so earlier input is not carried over under the new
                // mask.
                if (_mask.Mask != value)
                {
                    _mask.Mask = value;
                    this.Text = string.Empty;
                }
            }
        }

        /// <include file='Doc/BaseControls.MaskedTextBox.uex' path='docs/doc[@for="MaskedTextBox.Content"]/*' />
        public string Content
        {
            get { return _mask.GetContent(); }
        }

        /// <include file='Doc/BaseControls.MaskedTextBox.uex' path='docs/doc[@for="MaskedTextBox.GetValidContent"]/*' />
        public string GetValidContent()
        {
            string result = _mask.GetValidContent();
            // When the mask finds no valid content, the raw Text is returned instead of null; call
            // IsValid to tell the two cases apart.
            return result != null ? result : this.Text;
        }

        /// <include file='Doc/BaseControls.MaskedTextBox.uex' path='docs/doc[@for="MaskedTextBox.IsValid"]/*' />
        public bool IsValid()
        {
            // Valid means the mask's GetValidContent gave a non-null string.
            return _mask.GetValidContent() != null;
        }
        

        #endregion

        //------------------------------------------------------

        #region ** Place holder and position handling

        /// <include file='Doc/BaseControls.MaskedTextBox.uex' path='docs/doc[@for="MaskedTextBox.PlaceHolder"]/*' />
        public char PlaceHolder
        {
            get { return _mask.PlaceHolder; }
            set 
            { 
                _mask.PlaceHolder = value;
                //The content is same with just change placeHolder, call this method to update display.
                OnTextChanged(null);
            }
        }

        /// <include file='Doc/BaseControls.MaskedTextBox.uex' path='docs/doc[@for="MaskedTextBox.EditPosition"]/*' />
        public int EditPosition(int index)
        {
            return _mask.EditPosition(index);
        }

        #endregion

        //------------------------------------------------------

        #region ** event handlers

        /// <include file='Doc/BaseControls.MaskedTextBox.uex' path='docs/doc[@for="MaskedTextBox.OnKeyPress"]/*' />
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (_mask.OnKeyPress(e))
            {
                // When the mask returns false, the base handling and the KeyPress event are
                // skipped for this key.
                base.OnKeyPress(e);
            }
        }
        /// <include file='Doc/BaseControls.MaskedTextBox.uex' path='docs/doc[@for="MaskedTextBox.OnTextChanged"]/*' />
        protected override void OnTextChanged(System.EventArgs e)
        {
            if (_mask.OnTextChanged(e))
            {
                // As with key presses, TextChanged reaches the base handlers only when the mask's
                // handler returns true.
                base.OnTextChanged(e);
            }
        }
        /// <include file='Doc/BaseControls.MaskedTextBox.uex' path='docs/doc[@for="MaskedTextBox.IsUpdating"]/*' />
        protected bool IsUpdating()
        {
            // Passes on the mask's own updating state so derived classes can check it.
            return _mask.IsUpdating();
        }

        #endregion
        
    }

}
