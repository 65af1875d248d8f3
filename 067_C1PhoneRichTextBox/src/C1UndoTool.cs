using System;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents a button used for undoing the last change within <see cref="C1RichTextBox"/>.
    /// </summary>
    public class C1UndoTool : C1ButtonTool, IUpdateableTool
    {
        private DocumentHistory _documentHistory;

        /// <summary>
        /// Creates a new instance of <see cref="C1UndoTool"/>.
        /// </summary>
        public C1UndoTool()
        {
            this.Text = "undo";
            // Undo works on the document history, not on the selection, so the selection's runs
            // are left as they are before Do.
            this.TrimRuns = false;
        }

        /// <summary>
        /// Updates the button's state based on
        /// whether the <see cref="RichTextBox"/> document can undo.
        /// </summary>
        public void Update()
        {
            if (this.RichTextBox == null)
            {
                // Once the editor is detached, stop listening so the old history no longer calls
                // into this tool.
                if (this._documentHistory != null)
                {
                    this._documentHistory.HistoryChanged -= this.OnHistoryChanged;
                    this._documentHistory = null;
                }
                return;
            }
            // The editor's history object can be replaced; move the subscription so only the
            // current history drives this button.
            if (this.RichTextBox.DocumentHistory != this._documentHistory)
            {
                if (this._documentHistory != null)
                {
                    this._documentHistory.HistoryChanged -= this.OnHistoryChanged;
                }
                this._documentHistory = this.RichTextBox.DocumentHistory;
                this._documentHistory.HistoryChanged += this.OnHistoryChanged;
            }
            // Enabled only while the history has a step to undo.
            this.IsEnabled = this.RichTextBox.DocumentHistory.CanUndo;
        }

        private void OnHistoryChanged(object sender, EventArgs e)
        {
            Update();
        }

        /// <summary>
        /// Do the undo task on <param name="range"/>.
        /// </summary>
        /// <param name="range">The task will be applied to the <see cref="C1TextRange"/> in this range.</param>
        protected override void Do(C1TextRange range)
        {
            // The range is ignored; undo always reverts the history's last step.
            this.RichTextBox.DocumentHistory.Undo();
        }
    }
}
