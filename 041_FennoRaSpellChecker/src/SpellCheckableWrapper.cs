/*
 * Adapts any Control that exposes Text, SelectionStart, SelectionLength, SelectedText and a
 * Select(int, int) method to ISpellCheckableEditor. CreateWrapper looks these members up once
 * through reflection, and every property access or call then invokes them on the wrapped control.
 * CreateWrapper returns null unless all five required members exist. HasMoreText, BeginSpell,
 * EndSpell and HideSelection are optional and may be null. BeginSpell and EndSpell work as a pair:
 * when the control has no BeginSpell method but has HideSelection, BeginSpell saves the current
 * HideSelection value in a field and forces it to false, and EndSpell restores it.
 */
using System;
using System.Windows.Controls;
using System.Reflection;

namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Provides a wrapper object to be able to spell-check text in an abitrary control.
    /// </summary>
    internal class SpellCheckableWrapper : ISpellCheckableEditor
    {
        // fields
        Control _control;
        /// <summary>
        /// Required members, never null once a wrapper has been constructed.
        /// </summary>
        PropertyInfo _piText, _piSelectionStart, _piSelectionLength, _piSelectedText;
        /// <summary>
        /// Only _miSelect is required; the other three may be null and are checked before every
        /// use.
        /// </summary>
        MethodInfo _miSelect, _miHasMoreText, _miBeginSpell, _miEndSpell;
        PropertyInfo _piHideSelection;
        /// <summary>
        /// Value of HideSelection saved by BeginSpell so EndSpell can put it back.
        /// </summary>
        bool _hideSelection;

        // create if there's a suitable control
        public static SpellCheckableWrapper CreateWrapper(Control control)
        {
            // see if this control has the necessary properties
            Type type = control.GetType();
            PropertyInfo piText = type.GetProperty("Text");
            PropertyInfo piSelectionStart = type.GetProperty("SelectionStart");
            PropertyInfo piSelectionLength = type.GetProperty("SelectionLength");
            PropertyInfo piSelectedText = type.GetProperty("SelectedText");
            // Select is matched only with an exact (int, int) signature, so overloads taking other
            // parameter types are not found.
            MethodInfo miSelect = type.GetMethod("Select", new Type[] { typeof(int), typeof(int) });
            // These optional lookups may return null without preventing the wrapper from being
            // created.
            MethodInfo miHasMoreText = type.GetMethod("HasMoreText");
            MethodInfo miBeginSpell = type.GetMethod("BeginSpell");
            MethodInfo miEndSpell = type.GetMethod("EndSpell");
            PropertyInfo piHideSelection = type.GetProperty("HideSelection");

            // answer wrapper if all good
            if (piText != null
                && piSelectionStart != null
                && piSelectionLength != null
                && piSelectedText != null
                && miSelect != null
            )
            {
                return new SpellCheckableWrapper(
                    control,
                    piText,
                    piSelectionStart,
                    piSelectionLength,
                    piSelectedText,
                    miSelect,
                    miHasMoreText,
                    miBeginSpell,
                    miEndSpell,
                    piHideSelection
                );
            }

            // no wrapper
            return null;
        }

        // ** ctors
        private SpellCheckableWrapper(
            Control control,
            PropertyInfo piText,
            PropertyInfo piSelectionStart,
            PropertyInfo piSelectionLength,
            PropertyInfo piSelectedText,
            MethodInfo miSelect,
            MethodInfo miHasMoreText,
            MethodInfo miBeginSpell,
            MethodInfo miEndSpell,
            PropertyInfo piHideSelection
        )
        {
            _control = control;
            _piText = piText;
            _piSelectionStart = piSelectionStart;
            _piSelectionLength = piSelectionLength;
            _piSelectedText = piSelectedText;
            _miSelect = miSelect;
            _miHasMoreText = miHasMoreText;
            _miBeginSpell = miBeginSpell;
            _miEndSpell = miEndSpell;
            _piHideSelection = piHideSelection;
        }

        #region ** ISpellCheckable interface

        // get/set text through wrapper object
        public string Text
        {
            // The casts assume the reflected property types, so a Text property of another type
            // throws InvalidCastException here.
            get { return (string)_piText.GetValue(_control, null); }
            set { _piText.SetValue(_control, value, null); }
        }

        // get/set selection through wrapper object
        public int SelectionStart
        {
            get { return (int)_piSelectionStart.GetValue(_control, null); }
            set { _piSelectionStart.SetValue(_control, value, null); }
        }
        public int SelectionLength
        {
            get { return (int)_piSelectionLength.GetValue(_control, null); }
            set { _piSelectionLength.SetValue(_control, value, null); }
        }
        public void Select(int start, int length)
        {
            // The arguments are boxed into an object array to match the (int, int) signature found
            // by CreateWrapper.
            _miSelect.Invoke(_control, new object[] { start, length });
        }
        public string SelectedText
        {
            get { return (string)_piSelectedText.GetValue(_control, null); }
            set { _piSelectedText.SetValue(_control, value, null); }
        }

        // return the wrapped control
        public Control Control
        {
            get { return _control; }
        }

        // emulate ITextBoxBase's HasMoreText/BeginSpell/EndSpell
        public bool HasMoreText()
        {
            // Without a HasMoreText method, the wrapper reports that no further text follows.
            if (_miHasMoreText == null)
                return false;
            return (bool)_miHasMoreText.Invoke(_control, null);
        }
        public void BeginSpell()
        {
            // emulate RichTextBox's BeginSpell/EndSpell
            if (_miBeginSpell != null)
            {
                // When a BeginSpell method exists, HideSelection is left untouched, and EndSpell
                // calls EndSpell instead of restoring it.
                _miBeginSpell.Invoke(_control, null);
            }
            // emulate TextBox's HideSelection property
            else if (_piHideSelection != null)
            {
                // Saves the current value before forcing it to false, so the selection stays shown
                // while another window has focus.
                _hideSelection = (bool)_piHideSelection.GetValue(_control, null);
                _piHideSelection.SetValue(_control, false, null);
            }
        }
        public void EndSpell()
        {
            if (_miEndSpell != null)
            {
                _miEndSpell.Invoke(_control, null);
            }
            else if (_piHideSelection != null)
            {
                // Restores the value saved by BeginSpell; if BeginSpell never ran, this writes the
                // field's default, false.
                _piHideSelection.SetValue(_control, _hideSelection, null);
            }
        }

        #endregion
    }
}
