/*
 * Implements find, replace and replace-all over a C1RichTextBox document, driven by the template's
 * text boxes and buttons. Searches ignore case, start at the end of the current selection and wrap
 * to the document start. _firstFind remembers the first hit of a search run, so returning to it is
 * reported as a full cycle. Selection or text changes made outside this control's own actions
 * clear that memory, which is why each action started here sets _ignoreChange around its work.
 * Message boxes close the host drop-down while they are shown and reopen it when dismissed.
 */
using FennoRa.RichTextBox.Documents;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;


namespace FennoRa.RichTextBox
{
    [TemplatePart(Name = FindBoxElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = ReplaceBoxElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = FindButtonElementName, Type = typeof(Button))]
    [TemplatePart(Name = ReplaceButtonElementName, Type = typeof(Button))]
    [TemplatePart(Name = ReplaceAllButtonElementName, Type = typeof(Button))]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    public partial class C1FindAndReplace : Control
    {
        /// <summary>
        /// True while this control's own find or replace is running, so the editor events it causes
        /// do not reset _firstFind.
        /// </summary>
        private bool _ignoreChange = false;
        /// <summary>
        /// Start of the first match in the current search run; null means no run is in progress.
        /// </summary>
        private C1TextPointer _firstFind = null;

        private void OnAfterApplyTemplate()
        {
            // One handler is shared by both text boxes and the control itself. Enter runs Find
            // Next and marks the key handled; Escape closes the drop-down.
            var keyEvent = new KeyEventHandler((s, e) =>
            {
                switch (e.Key)
                {
                    case Key.Enter:
                        _ignoreChange = true;
                        OnFindNext();
                        _ignoreChange = false;
                        e.Handled = true;
                        break;
                    case Key.Escape:
                        IsDropDownOpen = false;
                        break;
                }
            });
            _elementFindBox.KeyDown += keyEvent;
            _elementReplaceBox.KeyDown += keyEvent;
            this.KeyDown += keyEvent;

            _elementFindButton.Click += (s, e) =>
                {
                    _ignoreChange = true;
                    OnFindNext();
                    _ignoreChange = false;
                };

            // Replace and Replace All do nothing while the find box is empty. The replacement text
            // may be empty, which deletes each match.
            _elementReplaceButton.Click += (s, e) =>
                {
                    _ignoreChange = true;
                    if (!string.IsNullOrEmpty(_elementFindBox.Text))
                    {
                        Replace(_elementFindBox.Text, _elementReplaceBox.Text);
                    }
                    _ignoreChange = false;
                };

            _elementReplaceAllButton.Click += (s, e) =>
                {
                    _ignoreChange = true;
                    if (!string.IsNullOrEmpty(_elementFindBox.Text))
                    {
                        ReplaceAll(_elementFindBox.Text, _elementReplaceBox.Text);
                    }
                    _ignoreChange = false;
                };

            this.KeyDown += (s, e) =>
                {
                    if (e.Key == Key.Escape)
                    {
                        IsDropDownOpen = false;
                    }
                };
        }

        /// <summary>
        /// Moves the change subscriptions from the previous editor to the current one, so only the
        /// current editor's edits can reset _firstFind.
        /// </summary>
        private void OnRichTextBoxChanged(C1RichTextBox old)
        {
            if (old != null)
            {
                old.SelectionChanged -= RichTextBoxChanged;
                old.TextChanged -= RichTextBoxChanged;
            }

            if (RichTextBox != null)
            {
                RichTextBox.SelectionChanged += RichTextBoxChanged;
                RichTextBox.TextChanged += RichTextBoxChanged;
            }
        }
        /// <summary>
        /// Any selection or text change not made by this control ends the search run, so the next
        /// hit starts a new run.
        /// </summary>
        private void RichTextBoxChanged(object sender, EventArgs e)
        {
            if (_ignoreChange == false)
            {
                _firstFind = null;
            }
        }

        /// <summary>
        /// Find Next is skipped when the find box is empty or no editor is set.
        /// </summary>
        private void OnFindNext()
        {
            if (!string.IsNullOrEmpty(_elementFindBox.Text) && RichTextBox != null)
            {
                FindNext(_elementFindBox.Text);
            }
        }

        /// <summary>
        /// Wraps the host drop-down: it reads false and ignores writes when no DropDown is set.
        /// </summary>
        private bool IsDropDownOpen
        {
            get
            {
                return DropDown != null && DropDown.IsDropDownOpen;
            }
            set
            {
                if (DropDown != null)
                {
                    DropDown.IsDropDownOpen = value;
                }
            }
        }

        private void OnDropDownChanged(C1DropDown old)
        {
            if (old != null)
            {
                old.IsDropDownOpenChanged -= OnIsDropDownOpenChanged;
            }

            if (DropDown != null)
            {
                DropDown.IsDropDownOpenChanged += OnIsDropDownOpenChanged;
            }
        }

        /// <summary>
        /// Focus is moved to the find box through the dispatcher, so it runs after the current
        /// open-changed handling finishes.
        /// </summary>
        private void OnIsDropDownOpenChanged(object sender, PropertyChangedEventArgs<bool> e)
        {
            if (DropDown.IsDropDownOpen)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    _elementFindBox.Focus();
                });
            }
        }

        /// <summary>
        /// Searches the document's plain text for s, starting at the current selection end.
        /// </summary>
        private void FindNext(string s)
        {
            string str = this.RichTextBox.Document.ContentRange.Text;
            int pos = RichTextBox.Selection.End.TextOffset;
            // Math.Min keeps the start index within the string, since IndexOf throws for a start
            // past the string's length.
            int index = str.IndexOf(s, Math.Min(pos, str.Length), StringComparison.OrdinalIgnoreCase);
            if (index == -1)
            {
                // The wrap pass scans the first pos + s.Length characters, so any match starting
                // at or before pos still fits. For example, with text "abcabc", s "abc" and the
                // caret at 6, the first pass finds nothing and this pass returns 0.
                index = str.IndexOf(s, 0, Math.Min(pos + s.Length, str.Length), StringComparison.OrdinalIgnoreCase);
            }
            // When neither pass finds s, what happens depends on whether a run was in progress.
            // During a run, the reached-start message shows and the run ends. With no run, a
            // not-found message names s.
            if (index == -1)
            {
                if (_firstFind != null)
                {
                    ReachStartMessage();
                    _firstFind = null;
                }
                else
                {
                    NotFoundError(s);
                }
            }
            else
            {
                this.RichTextBox.Select(index, s.Length);
                // The first hit of a run is remembered. A later hit whose start compares equal
                // with == means the search has come back around, so the reached-start message
                // shows and the run resets. For example, in "abcabc" the third Find Next selects
                // offset 0 again.
                if (_firstFind == null)
                {
                    _firstFind = RichTextBox.Selection.Start;
                }
                else
                {
                    if (_firstFind == RichTextBox.Selection.Start)
                    {
                        ReachStartMessage();
                        _firstFind = null;
                    }
                }
            }
        }

        /// <summary>
        /// The drop-down is closed while the message shows, and the callback reopens it whatever
        /// result the user picks.
        /// </summary>
        private void ReachStartMessage()
        {
            IsDropDownOpen = false;
            C1MessageBox.Show(FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar.Tools_FindAndReplace_ReachStart, "", C1MessageBoxIcon.Question,
                (r) =>
                {
                    IsDropDownOpen = true;
                });
        }

        private void NotFoundError(string s)
        {
            IsDropDownOpen = false;
            C1MessageBox.Show(FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar.Tools_FindAndReplace_NotFound + " " + s, "", C1MessageBoxIcon.Question,
                (r) =>
                {
                    IsDropDownOpen = true;
                });
        }

        /// <summary>
        /// Replaces the selection only if it equals s ignoring case, as it does right after a Find
        /// Next. The edit is wrapped in a DocumentHistoryGroup over the editor's history. FindNext
        /// then runs even when nothing was replaced, so the first Replace click on an unselected
        /// match only finds it.
        /// </summary>
        private void Replace(string s, string r)
        {
            if (RichTextBox != null)
            {
                using (DocumentHistoryGroup group = new DocumentHistoryGroup(RichTextBox.DocumentHistory))
                {
                    if (RichTextBox.SelectedText.Equals(s, StringComparison.OrdinalIgnoreCase))
                    {
                        RichTextBox.SelectedText = r;
                    }
                }
                FindNext(s);
            }
        }

        /// <summary>
        /// Walks the document position by position from ContentStart and replaces every
        /// case-insensitive occurrence of s. The caller guarantees s is non-empty, which matters
        /// because s[0] is read. All edits sit in one DocumentHistoryGroup, and a not-found message
        /// shows only when count stays zero.
        /// </summary>
        private void ReplaceAll(string s, string r)
        {
            if (RichTextBox == null) return;
            int count = 0;
            C1Document doc = RichTextBox.Document;
            using (DocumentHistoryGroup group = new DocumentHistoryGroup(RichTextBox.DocumentHistory))
            {
                C1TextPointer start = doc.ContentStart;

                while (start != null && start < doc.ContentEnd)
                {
                    object result = start.Symbol;
                    if (result is char)
                    {
                        // A character matching the first character of s is tested as a candidate.
                        // The end pointer is s.Length positions ahead, counted with TextTagFilter,
                        // and the candidate is accepted only if the range text equals s.
                        if (result.ToString().Equals(s[0].ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            C1TextPointer end = start.GetPositionAtOffset(s.Length, new Predicate<Tag>(C1TextRange.TextTagFilter));
                            if (end != null && new C1TextRange(start, end).Text.Equals(s, StringComparison.OrdinalIgnoreCase))
                            {
                                count++;
                                // Scanning resumes at the end of the inserted text, so the
                                // replacement is never rescanned. For example, replacing "a" with
                                // "aa" in "aXa" gives "aaXaa", not an endless loop.
                                start = (new C1TextRange(start, end) { Text = r }).End;
                                continue;
                            }
                        }
                    }
                    // No match here, so the walk advances one position. A null pointer also stops
                    // the loop.
                    start = start.GetPositionAtOffset(1);
                }
            }
            if (count == 0)
            {
                NotFoundError(s);
            }
        }

        /// <summary>
        /// States are applied in order and the last call wins. A disabled control goes to Disabled.
        /// An enabled one goes to MouseOver, then to Normal unless IsMouseOver or ForceMouseOver is
        /// true. For example, an enabled control with ForceMouseOver set and no hover ends in
        /// MouseOver.
        /// </summary>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            if (!IsEnabled) VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            if (IsEnabled) VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
            if (IsEnabled && !IsMouseOver && !ForceMouseOver) VisualStateHelper.GoToState(this, "Normal", useTransitions);
        }
    }
}
