using System.Windows;
using C1.Phone.RichTextBox.Documents;
using Microsoft.Phone.Shell;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents an abstract class for buttons which associate to a <see cref="C1RichTextBox"/> control to 
    /// perform the corresponding tasks. When the button is clicked, <see cref="Do"/> is called.
    /// </summary>
    public abstract class C1ButtonTool : ApplicationBarIconButton
    {
        #region Fields
        private C1RichTextBox _rtb;

        #endregion

        #region Ctor
        /// <summary>
        /// Creates a new instance of <see cref="C1ButtonTool"/>.
        /// </summary>
        public C1ButtonTool()
        {
            // The click is routed through the virtual OnClick so derived tools can change how a
            // click is handled.
            this.Click += (s, a) =>
            {
                OnClick();
            };
            // Default is to trim runs; tools whose task does not touch the selection switch this
            // off.
            TrimRuns = true;
        }
        #endregion

        #region public

        /// <summary>
        /// Performs the task on the current selection when the button is clicked.
        /// </summary>
        protected virtual void OnClick()
        {
            // Without an attached editor the click is silently ignored.
            if (this.RichTextBox != null)
            {
                // Grouping makes everything Do changes a single undo step.
                using (DocumentHistoryGroup group = new DocumentHistoryGroup(this.RichTextBox.DocumentHistory))
                {
                    var range = RichTextBox.Selection;
                    if (TrimRuns)
                    {
                        // Splits runs at the selection edges so Do affects only the selected text;
                        // the selection is reassigned so the editor picks up the trimmed range.
                        range.TrimRuns(); 
                        RichTextBox.Selection = range;
                    }
                    
                    Do(range);

                    // Return focus to the editor, since tapping the application bar takes it away.
                    RichTextBox.Focus();
                }
            }
        }
        #endregion

        #region protected abstract

        /// <summary>
        /// Gets or sets whether the runs of the selection are trimmed before the task is performed.
        /// </summary>
        protected bool TrimRuns { get; set; }

        #endregion

        #region protected abstract

        /// <summary>
        /// Do some special task on a <see cref="C1TextRange"/>.
        /// </summary>
        /// <param name="range">The corresponding <see cref="C1TextRange"/> 
        /// as the target to perform the corresponding task</param>
        protected abstract void Do(C1TextRange range);
        #endregion

        #region Public

        /// <summary>
        /// Gets or sets this tool's <see cref="C1RichTextBox"/> that this tool is inited with.
        /// </summary>
        public C1RichTextBox RichTextBox
        {
            get
            {
                return _rtb;
            }

            set
            {
                if (_rtb != value)
                {
                    // No events are hooked here, so a plain button's state is not refreshed by
                    // this setter.
                    _rtb = value;
                }
            }
        }

        #endregion
    }
}
