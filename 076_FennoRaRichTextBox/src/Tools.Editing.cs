/*
 * Toolbar tools for editing and table commands in the rich text box. Button tools run their action
 * in an overridden Do that gets the target range. Toggle tools map their checked and unchecked
 * states to two fixed values and read or write them through GetValue and SetValue. Length tools
 * read and write table measures on the range. Tools that implement IUpdateableTool recompute
 * IsEnabled from the box's current state in Update, which the redo tool also calls whenever its
 * document history changes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using FennoRa.RichTextBox.Documents;
using FennoRa.SpellChecker;
using static FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar;

namespace FennoRa.RichTextBox
{
    public class C1PasteTool : C1ButtonTool
    {
        public C1PasteTool()
        {
            DefaultStyleKey = typeof(C1PasteTool);
            ToolTipService.SetToolTip(this, Tools_Paste);
        }

        /// <summary>
        /// The paste ignores the range it receives and goes through the box's own clipboard paste,
        /// so it always lands at the box's current position; a read-only box ignores the command.
        /// </summary>
        protected override void Do(C1TextRange range)
        {
            if (!RichTextBox.IsReadOnly)
                RichTextBox.ClipboardPaste();
        }
    }

    public class C1PasteLargeTool : C1PasteTool
    {
        public C1PasteLargeTool()
        {
            DefaultStyleKey = typeof(C1PasteLargeTool);
        }
    }

    public class C1PrintViewTool : C1ToggleButtonTool<TextViewMode?>
    {
        public C1PrintViewTool()
        {
            DefaultStyleKey = typeof(C1PrintViewTool);
            ToolTipService.SetToolTip(this, View_PrintLayout);
        }

        /// <summary>
        /// Only ever called with CheckedValue or UnCheckedValue, so the value is either Print or
        /// Normal.
        /// </summary>
        protected override void SetValue(C1TextRange range, TextViewMode? value)
        {
            RichTextBox.ViewMode = value.Value;
        }

        protected override TextViewMode? GetValue(C1TextRange range)
        {
            return RichTextBox.ViewMode;
        }

        /// <summary>
        /// Checked means print layout and unchecked means normal view, so unchecking returns the
        /// box to Normal.
        /// </summary>
        protected override TextViewMode? CheckedValue
        {
            get { return TextViewMode.Print; }
        }

        protected override TextViewMode? UnCheckedValue
        {
            get { return TextViewMode.Normal; }
        }
    }

    public class C1RedoTool : C1ButtonTool, IUpdateableTool
    {
        /// <summary>
        /// The history this tool is subscribed to, kept so the handler can be detached when the box
        /// swaps its history or the box is removed.
        /// </summary>
        private DocumentHistory _documentHistory;

        public C1RedoTool()
        {
            DefaultStyleKey = typeof(C1RedoTool);

            TrimRuns = false;

            ToolTipService.SetToolTip(this, Tools_Redo);
        }

        /// <summary>
        /// Resubscribes when the box's DocumentHistory object has changed, then enables the button
        /// only when there is something to redo and the box is both enabled and writable.
        /// </summary>
        public void Update()
        {
            // With no box attached, the old subscription is dropped so no stale history keeps
            // calling back into this tool.
            if (RichTextBox == null)
            {
                if (_documentHistory != null)
                    _documentHistory.HistoryChanged -= OnHistoryChanged;
                _documentHistory = null;
                return;
            }
            if (RichTextBox.DocumentHistory != _documentHistory)
            {
                if (_documentHistory != null)
                    _documentHistory.HistoryChanged -= OnHistoryChanged;
                _documentHistory = RichTextBox.DocumentHistory;
                _documentHistory.HistoryChanged += OnHistoryChanged;
            }

            IsEnabled = RichTextBox.DocumentHistory.CanRedo && RichTextBox.IsEnabled && !RichTextBox.IsReadOnly;
        }

        /// <summary>
        /// History changes come from edits, undo and redo, none of which need to touch the toolbar,
        /// so this keeps the enabled state current without another trigger.
        /// </summary>
        void OnHistoryChanged(object sender, EventArgs e)
        {
            Update();
        }

        protected override void Do(C1TextRange range)
        {
            RichTextBox.DocumentHistory.Redo();
        }
    }

    public class C1RemoveHyperlinkTool : C1ButtonTool
    {
        public C1RemoveHyperlinkTool()
        {
            DefaultStyleKey = typeof(C1RemoveHyperlinkTool);
            ToolTipService.SetToolTip(this, Insert_RemoveHyperlink);
        }

        protected override void Do(C1TextRange range)
        {
            // A range can consist of several edit ranges, and hyperlinks are removed from each one
            // separately.
            foreach (var er in range.EditRanges)
                er.RemoveHyperlinks();
        }
    }

    public class C1SpellCheckTool : C1ButtonTool
    {
        /// <summary>
        /// Defaults to null; when it is set, Do uses it in preference to the box's own spell
        /// checker.
        /// </summary>
        public static readonly DependencyProperty SpellCheckerProperty = DependencyProperty.Register("SpellChecker", typeof(C1SpellChecker), typeof(C1SpellCheckTool), new PropertyMetadata(null));
        public C1SpellChecker SpellChecker
        {
            get { return (C1SpellChecker)GetValue(SpellCheckerProperty); }
            set { SetValue(SpellCheckerProperty, value); }
        }

        public C1SpellCheckTool()
        {
            // Binding by path to "SpellChecker" lets the tool pick up a spell checker from its
            // data context without being assigned one in code.
            SetBinding(SpellCheckerProperty, new Binding("SpellChecker"));
            DefaultStyleKey = typeof(C1SpellCheckTool);
            ToolTipService.SetToolTip(this, Tools_SpellCheck);
        }

        protected override void Do(C1TextRange range)
        {
            // With neither checker available, the user gets a warning and no check starts.
            if (SpellChecker == null && RichTextBox.SpellChecker == null)
            {
                C1MessageBox.Show(Tools_SpellCheck_NotConfigured, "", C1MessageBoxIcon.Warning);
                return;
            }
            var spellChecker = (SpellChecker ?? RichTextBox.SpellChecker) as C1SpellChecker;

            // The handler is declared as null first so the lambda can refer to itself and detach
            // on its first call; each click therefore adds one handler that runs once, and
            // handlers don't build up over repeated checks.
            CheckControlCompletedEventHandler handler = null;
            handler = (s, e) =>
                {
                    spellChecker.CheckControlCompleted -= handler;
                    // A message is shown only for a clean result; when errors are found, this
                    // handler shows nothing.
                    if (e.ErrorCount == 0)
                        C1MessageBox.Show(Tools_SpellCheck_NoErrors);
                };
            spellChecker.CheckControlCompleted += handler;
            // Runs asynchronously, so Do returns before checking is done and the result arrives
            // only through the handler above.
            spellChecker.CheckControlAsync(RichTextBox);
        }
    }

    public class C1SpellCheckLargeTool : C1SpellCheckTool
    {
        public C1SpellCheckLargeTool()
        {
            DefaultStyleKey = typeof(C1SpellCheckLargeTool);
        }
    }

    public class C1RowHeightTool : C1LengthTool
    {
        public C1RowHeightTool()
        {
            DefaultStyleKey = typeof(C1RowHeightTool);
            // Row heights offer no percent unit; the other units inherited from the length tool
            // remain.
            Units.Remove(C1LengthUnitType.Percent);
        }

        protected override void SetValue(C1TextRange range, C1Length value)
        {
            range.TableRowHeight = value;
        }

        protected override C1Length? GetValue(C1TextRange range)
        {
            return range.TableRowHeight;
        }
    }

    public class C1TableWidthTool : C1LengthTool
    {
        public C1TableWidthTool()
        {
            DefaultStyleKey = typeof(C1TableWidthTool);
        }

        protected override void SetValue(C1TextRange range, C1Length value)
        {
            // Outside a table, setting does nothing and reading gives null, so the tool shows no
            // width.
            var table = range.Table;
            if (table != null)
                table.Width = value;
        }

        protected override C1Length? GetValue(C1TextRange range)
        {
            var table = range.Table;
            return table == null ? (C1Length?)null : table.Width;
        }
    }

    public class C1TopAlignTool : C1ToggleButtonTool<C1VerticalAlignment?>
    {
        public C1TopAlignTool()
        {
            DefaultStyleKey = typeof(C1TopAlignTool);
            ToolTipService.SetToolTip(this, Tools_TopAlign);
        }

        /// <summary>
        /// base.Update runs first, so the enabled rule set here replaces any the base set.
        /// </summary>
        public override void Update()
        {
            base.Update();
            // Vertical alignment only applies to table cells, so at least one edit range of the
            // selection must contain a cell.
            IsEnabled = RichTextBox != null && RichTextBox.EditRanges.Any(r => r.Cells.Any()) && RichTextBox.IsEnabled && !RichTextBox.IsReadOnly;
        }

        protected override void SetValue(C1TextRange range, C1VerticalAlignment? value)
        {
            range.VerticalAlignment = value;
        }

        protected override C1VerticalAlignment? GetValue(C1TextRange range)
        {
            return range.VerticalAlignment;
        }

        protected override C1VerticalAlignment? CheckedValue
        {
            get { return C1VerticalAlignment.Top; }
        }

        /// <summary>
        /// Unchecking sets Middle rather than restoring whatever alignment the cell had before.
        /// </summary>
        protected override C1VerticalAlignment? UnCheckedValue
        {
            get { return C1VerticalAlignment.Middle; }
        }
    }

    public class C1UnmergeCellTool : C1ButtonTool, IUpdateableTool
    {
        public C1UnmergeCellTool()
        {
            DefaultStyleKey = typeof(C1UnmergeCellTool);
            TrimRuns = false;
            ToolTipService.SetToolTip(this, Tools_UnmergeCell);
        }

        public void Update()
        {
            // Enabling checks the box's current selection, while Do acts on the range passed in.
            IsEnabled = RichTextBox.Selection.CanUnmergeCell() && RichTextBox.IsEnabled && !RichTextBox.IsReadOnly;
        }

        protected override void Do(C1TextRange range)
        {
            range.UnmergeCell();
        }
    }
}
