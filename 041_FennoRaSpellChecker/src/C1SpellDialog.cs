using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using FennoRa.SpellChecker.Resources;

namespace FennoRa.SpellChecker
{
    /// <summary>
    /// The built-in spell-checking dialog that <see cref="C1SpellChecker.CheckControlAsync(object)"/>
    /// shows: it selects each misspelled or repeated word in the editor in turn and lets the user
    /// ignore it, add it to the user dictionary or change it (once or everywhere). Words of the
    /// spell checker's <see cref="C1SpellChecker.AutoReplaceList"/> are changed without asking.
    /// The dialog closes when no error is left, or with a Cancel result when the user or a
    /// <see cref="C1SpellChecker.BadWordFound"/> handler cancels.
    /// </summary>
    public class C1SpellDialog : C1Window, ISpellDialog
    {
        C1SpellChecker _spell;
        ISpellCheckableEditor _editor;
        CharRange _error;
        int _errorCount;
        readonly Dictionary<string, string> _changeAll = new Dictionary<string, string>();

        readonly TextBlock _lblError = new TextBlock();
        readonly TextBox _txtError = new TextBox { IsReadOnly = true };
        readonly TextBox _txtChange = new TextBox();
        readonly ListBox _lstSuggestions = new ListBox { Height = 120 };
        readonly Button _btnChange;

        public C1SpellDialog()
        {
            Header = FennoRa_SpellChecker.title;
            ShowMinimizeButton = false;
            ShowMaximizeButton = false;
            IsResizable = false;

            var left = new StackPanel { Width = 220, Margin = new Thickness(8) };
            left.Children.Add(_lblError);
            left.Children.Add(_txtError);
            left.Children.Add(new TextBlock { Text = FennoRa_SpellChecker.changeTo, Margin = new Thickness(0, 8, 0, 0) });
            left.Children.Add(_txtChange);
            left.Children.Add(new TextBlock { Text = FennoRa_SpellChecker.suggestions, Margin = new Thickness(0, 8, 0, 0) });
            left.Children.Add(_lstSuggestions);
            _lstSuggestions.SelectionChanged += (s, e) =>
            {
                if (_lstSuggestions.SelectedItem != null)
                    _txtChange.Text = (string)_lstSuggestions.SelectedItem;
            };

            var right = new StackPanel { Width = 100, Margin = new Thickness(0, 8, 8, 8) };
            AddButton(right, FennoRa_SpellChecker.ignore, () => MoveNext(_error.End + 1));
            AddButton(right, FennoRa_SpellChecker.ignoreAll, () =>
            {
                _spell.IgnoreList.Add(_error.Text);
                MoveNext(_error.Start);
            });
            AddButton(right, FennoRa_SpellChecker.add, () =>
            {
                _spell.UserDictionary.AddWord(_error.Text);
                MoveNext(_error.Start);
            });
            AddButton(right, FennoRa_SpellChecker.suggest, () => ShowSuggestions(_txtChange.Text));
            _btnChange = AddButton(right, FennoRa_SpellChecker.change, () => MoveNext(Replace(_error, _txtChange.Text)));
            AddButton(right, FennoRa_SpellChecker.changeAll, () =>
            {
                _changeAll[_error.Text] = _txtChange.Text;
                MoveNext(Replace(_error, _txtChange.Text));
            });
            AddButton(right, FennoRa_SpellChecker.cancel, () =>
            {
                DialogResult = MessageBoxResult.Cancel;
                Close();
            });

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(left);
            panel.Children.Add(right);
            Content = panel;
        }

        /// <summary>
        /// Starts the check at the first of the errors that the spell checker found in the editor.
        /// </summary>
        public void Initialize(C1SpellChecker spell, ISpellCheckableEditor editor, CharRangeList errors)
        {
            _spell = spell;
            _editor = editor;
            CenterOnScreen();
            ShowError(errors, errors[0].Start);
        }

        /// <summary>
        /// Gets the number of errors shown so far.
        /// </summary>
        public int ErrorCount
        {
            get { return _errorCount; }
        }

        public ISpellCheckableEditor Editor
        {
            get { return _editor; }
        }

        Button AddButton(Panel panel, string text, Action action)
        {
            var button = new Button { Content = text, Margin = new Thickness(0, 0, 0, 4) };
            button.Click += (s, e) => action();
            panel.Children.Add(button);
            return button;
        }

        // checks the editor's text again from a position: its earlier errors are behind, and
        // the words that were changed have moved the later ones
        void MoveNext(int position)
        {
            var errors = _spell.CheckText(_editor.Text, position);
            // an editor that hands its text in pieces gives the next one
            while (errors.Count == 0 && _editor.HasMoreText())
            {
                position = 0;
                errors = _spell.CheckText(_editor.Text);
            }
            ShowError(errors, position);
        }

        void ShowError(CharRangeList errors, int position)
        {
            for (int i = 0; i < errors.Count; i++)
            {
                var error = errors[i];
                if (error.Start < position)
                    continue;
                string replacement;
                if (!error.Duplicate && (_changeAll.TryGetValue(error.Text, out replacement) || AutoReplace(error, out replacement)))
                {
                    MoveNext(Replace(error, replacement));
                    return;
                }
                var args = new BadWordEventArgs(this, _editor.Control, error, errors);
                _spell.OnBadWordFound(args);
                if (args.Cancel)
                {
                    DialogResult = MessageBoxResult.Cancel;
                    Close();
                    return;
                }
                _error = error;
                _errorCount++;
                _editor.Select(error.Start, error.Length);
                _lblError.Text = error.Duplicate ? FennoRa_SpellChecker.repeatedWord : FennoRa_SpellChecker.notInDictionary;
                _txtError.Text = error.Text;
                _btnChange.Content = error.Duplicate ? FennoRa_SpellChecker.remove : FennoRa_SpellChecker.change;
                if (error.Duplicate)
                {
                    _txtChange.Text = string.Empty;
                    _lstSuggestions.ItemsSource = null;
                }
                else
                    ShowSuggestions(error.Text);
                return;
            }
            // no error left: the dialog closes once it is shown
            Dispatcher.BeginInvoke(new Action(Close));
        }

        void ShowSuggestions(string word)
        {
            var suggestions = _spell.GetSuggestions(word);
            _lstSuggestions.ItemsSource = suggestions;
            _txtChange.Text = suggestions.Length > 0 ? suggestions[0] : word;
        }

        bool AutoReplace(CharRange error, out string replacement)
        {
            if (_spell.AutoReplaceList.TryGetValue(error.Text, out replacement))
            {
                var args = new AutoReplaceEventArgs(_editor.Control, error.Text, replacement, error.Start);
                _spell.OnAutoReplace(args);
                replacement = args.Replace;
                return !args.Cancel;
            }
            return false;
        }

        // replaces a word in the editor and gives the position after it; a repeated word is
        // removed with the space before it
        int Replace(CharRange error, string replacement)
        {
            int start = error.Start;
            if (replacement.Length == 0)
            {
                string text = _editor.Text;
                while (start > 0 && char.IsWhiteSpace(text[start - 1]))
                    start--;
            }
            _editor.Select(start, error.End - start);
            _editor.SelectedText = replacement;
            return start + replacement.Length + 1;
        }
    }
}
