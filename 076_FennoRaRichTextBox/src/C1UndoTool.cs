using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using System.Windows.Controls;
using System;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Represents a tool that allows you to undo previous operation.
	/// </summary>
	public class C1UndoTool : C1ButtonTool, IUpdateableTool
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1UndoTool"/> class.
		/// </summary>
		public C1UndoTool()
		{
			DefaultStyleKey = typeof(C1UndoTool);
			ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Tools_Undo);
			// Undo acts on the document history and not on the selection, so the base class leaves
			// the runs untrimmed.
			TrimRuns = false;
		}

		public void Update()
		{
			if (RichTextBox == null)
			{
				// This runs when the box is removed. If Update was never called with a box,
				// _documentHistory is still null here.
				if (_documentHistory != null)
					_documentHistory.HistoryChanged -= OnHistoryChanged;
				_documentHistory = null;
				return;
			}

			// Follows a history swap on the box, unhooking from the old history so that only the
			// current one drives Update.
			if (RichTextBox.DocumentHistory != _documentHistory)
			{
				if (_documentHistory != null)
					_documentHistory.HistoryChanged -= OnHistoryChanged;
				_documentHistory = RichTextBox.DocumentHistory;
				_documentHistory.HistoryChanged += OnHistoryChanged;
			}

			// Enabled only when there is something to undo and the box is both enabled and
			// editable.
			IsEnabled = RichTextBox.DocumentHistory.CanUndo
				&& RichTextBox.IsEnabled
				&& !RichTextBox.IsReadOnly;
		}

		private void OnHistoryChanged(object sender, EventArgs e)
		{
			Update();
		}

		private DocumentHistory _documentHistory;

		/// <summary>
		/// When overridden in a derived class, performs an operation with a notion of current selection.
		/// </summary>
		/// <param name="range">Current selection.</param>
		protected override void Do(C1TextRange range)
		{
			RichTextBox.DocumentHistory.Undo();
		}
	}
}
