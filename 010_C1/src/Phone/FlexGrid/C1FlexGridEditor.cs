using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media;
using System.Windows.Data;

namespace C1.Phone.FlexGrid
{
    // Popup control used for editing cells, optionally with a list of values.
    //
    // 1. Moves the content of the template into a new Popup so it can host a ListBox
    // along with the TextBox used for editing.
    //
    // 2. Sets InputScope to a list name (used to ask the keyboard for auto-complete).
    // 
    // 3. When it opens, the popup:
    //    a. Hides the system tray.
    //    b. Hides the ApplicationBar.
    //    c. Set BackKeyPress to handle Back button so it cancels the popup.
    //    d. Set the IsHitTestVisible property of the FlexGrid to false,
    //       so the grid does not steal the focus away from us.
    // 
    // 4. When it closes, the popup restores the system tray, ApplicationBar 
    // and FlexGrid.IsHitTestVisible properties.

	[TemplatePart(Name = PopupPartName, Type = typeof(Popup))]
    [TemplatePart(Name = TextBoxPartName, Type = typeof(TextBox))]
    [TemplatePart(Name = ListBoxPartName, Type = typeof(ListBox))]
    [TemplatePart(Name = RootPartName, Type = typeof(Grid))]
    public class C1FlexGridEditor : Control
    {
        // constants
        const string PopupPartName = "_popup";
        const string TextBoxPartName = "_textBox";
        const string ListBoxPartName = "_listBox";
        const string RootPartName = "_root";

        // dependency properties
	    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(C1FlexGridEditor), null);
	    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(C1FlexGridEditor), null);
	    public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
            "IsEditable", typeof(bool), typeof(C1FlexGridEditor), null);

        // ** fields
        PhoneApplicationFrame _frame;
        PhoneApplicationPage _page;
        Popup _popup;
        ListBox _listBox;
        TextBox _textBox;
        Grid _root;
        C1FlexGrid _flex;
        InputScopeNameValue _scopeName;
        bool _flexGridHitTestVisible;
        bool _savedSystemTrayIsVisible;
        bool _savedApplicationBarIsVisible;
        bool _isLoaded;
        bool _openPopup;

        // ** ctor
        public C1FlexGridEditor(C1FlexGrid flex)
        {
            // This selects the default template for this type, which supplies the named parts.
            DefaultStyleKey = typeof(C1FlexGridEditor);
            _flex = flex;
        }

        // ** object model

        // Sets the InputScopeNameValue used by the editor when showing auto-complete
        // lists. By default, there's no scope name, so the keyboard cannot use it.
        public void SetInputScope(InputScopeNameValue scopeName)
        {
            _scopeName = scopeName;
            // Before the template is applied there is no text box; the value is only kept and
            // applied in OnApplyTemplate.
            if (_textBox != null)
            {
                var inputScope = new InputScope();
                inputScope.Names.Add(new InputScopeName() { NameValue = scopeName });
                _textBox.InputScope = inputScope;
            }
        }

        // gets/sets the text being edited (used by the FlexGrid).
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        // gets/sets the value list source when editing with a list.
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        // gets sets whether the editor should allow users to type combo values or return
        // only values from a list.
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        // ** overrides
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // get template children
            _popup = GetTemplateChild(PopupPartName) as Popup;
            _root = GetTemplateChild(RootPartName) as Grid;
            _listBox = GetTemplateChild(ListBoxPartName) as ListBox;
            _textBox = GetTemplateChild(TextBoxPartName) as TextBox;

            // detach the content from the template popup so a new popup can host it
            if (_popup != null)
            {
                var child = _popup.Child;
                // A UIElement can have only one parent, so the child must leave the template popup
                // before the new Popup can host it.
                _popup.Child = null;
                _popup = new Popup();
                _popup.Child = child;
            }

            // set the original inputscope
            SetInputScope(_scopeName);

            // bind text box and value list to our properties
            _textBox.SetBinding(TextBox.TextProperty, new Binding("Text") { Source = this, Mode = BindingMode.TwoWay });
            // When IsEditable is false the text box is disabled, so a value can only come from the
            // list.
            _textBox.SetBinding(TextBox.IsEnabledProperty, new Binding("IsEditable") { Source = this });
            _listBox.SetBinding(ListBox.ItemsSourceProperty, new Binding("ItemsSource") { Source = this });

            // now we can open
            _isLoaded = true;
            if (_openPopup)
            {
                OpenPopup();
            }
        }
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            if (_textBox != null)
            {
                // Focus goes on to the text box so the keyboard opens. SelectAll makes typing
                // replace the current value.
                _textBox.Focus();
                _textBox.SelectAll();
            }
        }

        // ** public utility methods

        // Causes the editor to open
        public void OpenPopup()
        {
            // make sure we remember this
            _flexGridHitTestVisible = _flex.IsHitTestVisible;

            // if we weren't loaded, exit (but remember to open when we are loaded)
            if (_isLoaded == false)
            {
                // Template parts are not there yet, so the open is deferred. OnApplyTemplate calls
                // OpenPopup again once _isLoaded is set.
                _openPopup = true;
                return;
            }

            if (!PlatformIndependent.IsInDesignMode(this))
            {
                // hide system tray
                Action hideSystemTray = () =>
                {
                    try
                    {
                        // The prior state is saved before hiding, so closing restores it rather
                        // than forcing the tray visible.
                        _savedSystemTrayIsVisible = SystemTray.IsVisible;
                        SystemTray.IsVisible = false;
                    }
                    catch (InvalidOperationException)
                    {
                        // in some cases this gets called before the main window
                        // is initialized, causing an exception; just do nothing.
                    }
                };

                // try hiding the systemtray
                try
                {
                    hideSystemTray();
                }
                catch (InvalidOperationException)
                {
                    // try again later
                    Dispatcher.BeginInvoke(hideSystemTray);
                }

                // get popup host and position popup to fit current orientation
                _frame = _frame ?? Application.Current.RootVisual() as PhoneApplicationFrame;
                AdjustPopupChildForCurrentOrientation(_frame);

                // handle orientation to position our popup correctly
                _page = _frame.Content as PhoneApplicationPage;
                // These handlers are added on every open and removed in ClosePopup, so each
                // OpenPopup needs a matching ClosePopup or they stack up.
                _page.BackKeyPress += HandlePageBackKeyPress;
                _frame.OrientationChanged += HandleFrameOrientationChanged;
                _listBox.SelectionChanged += HandleListBoxSelectionChanged;
                _textBox.KeyDown += HandleTextBoxKeyDown;

                // hide the applicationbar
                if (_page.ApplicationBar != null)
                {
                    // The saved value is only read, and only restored, when the page has an
                    // ApplicationBar.
                    _savedApplicationBarIsVisible = _page.ApplicationBar.IsVisible;
                    _page.ApplicationBar.IsVisible = false;
                }

                // show the Popup
                _popup.IsOpen = true;

                // set FlexGrid.IsHitTestVisible to false so the grid
                // does not steal the editing events
                _flex.IsHitTestVisible = false;
            }
        }

        // Closes the editor, committing or cancelling any pending edits
        public void ClosePopup(bool cancel)
        {
            if (_isLoaded)
            {
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    _frame.OrientationChanged -= HandleFrameOrientationChanged;
                    _listBox.SelectionChanged -= HandleListBoxSelectionChanged;
                    _textBox.KeyDown -= HandleTextBoxKeyDown;

                    // show system tray
                    Action showSystemTray = () =>
                    {
                        try
                        {
                            SystemTray.IsVisible = _savedSystemTrayIsVisible;
                        }
                        catch (InvalidOperationException)
                        {
                        }
                    };
                    try
                    {
                        showSystemTray();
                    }
                    catch (InvalidOperationException)
                    {
                        Dispatcher.BeginInvoke(showSystemTray);
                    }

                    // show application bar
                    if (_page.ApplicationBar != null)
                    {
                        _page.ApplicationBar.IsVisible = _savedApplicationBarIsVisible;
                    }
                }

                // clean up
                _page.BackKeyPress -= HandlePageBackKeyPress;
                _page = null;
                _frame = null;

                // close Popup
                _textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                _popup.IsOpen = false;
                // The grid is told to commit or cancel only after the popup has closed.
                _flex.FinishEditing(cancel);

                // restore FlexGrid.IsHitTestVisible to its original value        
                _flex.IsHitTestVisible = _flexGridHitTestVisible;
            }
        }

        // close popup when user selects an item from the list
        void HandleListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Copying the selection into the text box lets the UpdateSource in ClosePopup commit
            // it. A SelectedValue that is not a string gives null.
            _textBox.Text = _listBox.SelectedValue as string;
            ClosePopup(false);
        }

        // close popup when user hits the [Enter] key
        void HandleTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ClosePopup(false);
            }
        }

        // cancel editing and disable Back button if the user clicks Back
        void HandlePageBackKeyPress(object sender, CancelEventArgs e)
        {
            ClosePopup(true);
            // Cancelling keeps Back from leaving the page; the key only closes the editor.
            e.Cancel = true;
        }

        // move popup child when orientation changes
        void HandleFrameOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            AdjustPopupChildForCurrentOrientation((PhoneApplicationFrame)sender);
        }

        // position popup child so popup is visible in all four orientations
        void AdjustPopupChildForCurrentOrientation(PhoneApplicationFrame frame)
        {
            if (_popup != null)
            {
                var child = _popup.Child as FrameworkElement;
                if (child != null)
                {
                    var actualWidth = frame.ActualWidth;
                    var actualHeight = frame.ActualHeight;
                    // PortraitUp and PortraitDown both include the Portrait flag, so this test is
                    // true for either.
                    var isPortrait = (frame.Orientation & PageOrientation.Portrait) == PageOrientation.Portrait;
                    var transformGroup = new TransformGroup();

                    switch (frame.Orientation)
                    {
                        case PageOrientation.LandscapeLeft:
                            // Rotate first, then shift. A 90° turn maps the child into negative X,
                            // e.g. an 800x480 child on a 480-wide frame spans X -480..0, and
                            // shifting by 480 brings it back to 0..480. Swapping the order would
                            // move it the wrong way.
                            transformGroup.Children.Add(new RotateTransform { Angle = 90.0 });
                            transformGroup.Children.Add(new TranslateTransform { X = actualWidth });
                            break;
                        case PageOrientation.LandscapeRight:
                            transformGroup.Children.Add(new RotateTransform { Angle = -90.0 });
                            // A -90° turn maps the child into negative Y, -800..0 on an 800-high
                            // frame, so it is shifted down by the frame height.
                            transformGroup.Children.Add(new TranslateTransform { Y = actualHeight });
                            break;
                    }

                    // In portrait the group is empty, which clears any rotation left from an
                    // earlier landscape layout.
                    child.RenderTransform = transformGroup;
                    // The frame keeps its portrait size, so in landscape the child's width and
                    // height are swapped: 480x800 gives an 800x480 child.
                    child.Width = isPortrait ? actualWidth : actualHeight;
                    child.Height = isPortrait ? actualHeight : actualWidth;
                }
            }
        }
    }
}
