/*
 * Lets a content control switch between showing its content and showing a template text box that
 * edits the content as text. The IsEditing property drives the switch: its change callback shows
 * or hides the text box and, on entering edit, fills the box with the content's string form and
 * focuses it. F2 and a double click set IsEditing to true, and Enter, Escape or the box losing
 * focus end the edit through EndEdit. The box is looked up in OnApplyTemplate, so until a template
 * holding a TextBox part is applied, changes to IsEditing show nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FennoRa
{
    /// <summary>
    /// Shows its content, and lets the user edit it as text: F2 or a double click opens the text
    /// box, Enter (or leaving the box) takes the text as the new content, Escape keeps the old.
    /// </summary>
    [TemplatePart(Name = TextBoxElementName, Type = typeof(TextBox))]
    public class C1TextEditableContentControl : ContentControl
    {
        internal const string TextBoxElementName = "TextBox";

        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(bool), typeof(C1TextEditableContentControl), new PropertyMetadata(false, (d, e) => ((C1TextEditableContentControl)d).OnIsEditingChanged()));

        private TextBox _elementTextBox;

        public C1TextEditableContentControl()
        {
            DefaultStyleKey = typeof(C1TextEditableContentControl);
        }

        /// <summary>
        /// Occurs when an edit has changed the content.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<object>> ContentEdited;

        /// <summary>
        /// Gets or sets whether the text box shows.
        /// </summary>
        public bool IsEditing
        {
            get { return (bool)GetValue(IsEditingProperty); }
            set { SetValue(IsEditingProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _elementTextBox = GetTemplateChild(TextBoxElementName) as TextBox;
            if (_elementTextBox != null)
            {
                _elementTextBox.LostFocus += (s, e) => EndEdit(true);
                _elementTextBox.KeyDown += (s, e) =>
                {
                    // Enter commits and Escape discards; marking the key handled keeps it from
                    // going on up the tree.
                    if (e.Key == Key.Enter || e.Key == Key.Escape)
                    {
                        EndEdit(e.Key == Key.Enter);
                        e.Handled = true;
                    }
                };
            }
            // The callback runs once here because IsEditing may already be true from before the
            // template was applied, when the callback returned early.
            OnIsEditingChanged();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.F2 && !IsEditing)
            {
                IsEditing = true;
                e.Handled = true;
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            IsEditing = true;
        }

        private void OnIsEditingChanged()
        {
            if (_elementTextBox == null)
            {
                return;
            }
            _elementTextBox.Visibility = IsEditing ? Visibility.Visible : Visibility.Collapsed;
            if (IsEditing)
            {
                _elementTextBox.Text = Convert.ToString(Content);
                // Focus and selection are queued on the dispatcher so they run after the current
                // property change, once the newly shown box can take focus.
                _elementTextBox.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _elementTextBox.Focus();
                    _elementTextBox.SelectAll();
                }));
            }
        }

        private void EndEdit(bool commit)
        {
            // The guard stops a second end: setting IsEditing to false collapses the focused box,
            // which can raise LostFocus and call back in here.
            if (!IsEditing)
            {
                return;
            }
            // The old content is kept before the edit ends so that the event can report it.
            var old = Content;
            IsEditing = false;
            // The text is compared with the old content's string form: content 5 and text "5"
            // count as unchanged and raise no event, while any changed text replaces the content
            // with a string, whatever its old type.
            if (commit && _elementTextBox.Text != Convert.ToString(old))
            {
                Content = _elementTextBox.Text;
                if (ContentEdited != null)
                {
                    ContentEdited(this, new PropertyChangedEventArgs<object> { OldValue = old, NewValue = Content });
                }
            }
        }
    }
}
