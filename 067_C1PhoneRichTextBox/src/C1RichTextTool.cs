using System;
using System.Windows;
using System.Windows.Data;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Provides methods to register, initialize the C1RichTextBox extension, 
    /// which make it possible to let the tool binding to a C1RichTextBox control 
    /// through the "RichTextBox" property defined in this static class.
    /// </summary>
    public static class C1RichTextTool
    {
        #region Fields

        /// <summary>
        /// Each subscribed handler is kept on the tool itself so the same delegate can be
        /// unsubscribed when the editor changes.
        /// </summary>
        private static DependencyProperty TextChangedHandlerProperty = DependencyProperty.RegisterAttached(
           "TextChangedHandler",
           typeof(EventHandler<C1TextChangedEventArgs>),
           typeof(C1RichTextTool),
           new PropertyMetadata(null));

        private static DependencyProperty SelectionChangedHandlerProperty = DependencyProperty.RegisterAttached(
           "SelectionChangedHandler",
           typeof(EventHandler),
           typeof(C1RichTextTool),
           new PropertyMetadata(null));

        private static DependencyProperty DocumentChangedHandlerProperty = DependencyProperty.RegisterAttached(
            "DocumentChangedHandler",
            typeof(EventHandler),
            typeof(C1RichTextTool),
            new PropertyMetadata(null));

        private static DependencyProperty ViewModeChangedHandlerProperty = DependencyProperty.RegisterAttached(
            "ViewModeHandler",
            typeof(EventHandler<PropertyChangedEventArgs<TextViewMode>>),
            typeof(C1RichTextTool),
            new PropertyMetadata(null));

        #endregion

        #region Public methods

        /// <summary>
        /// Binds the specified property of an element to the "RichTextBox" property of its data context.
        /// </summary>
        /// <param name="element">
        /// The element wants to be property bound.
        /// </param>
        /// <param name="property">
        /// A property has been registed.
        /// </param>
        /// <remarks>
        /// Before using this method, RegisterProperty should be used to get the registered property.
        /// </remarks>
        public static void Initialize(FrameworkElement element, DependencyProperty property)
        {
            // The binding path is relative to the element's data context, which must expose a
            // RichTextBox property.
            element.SetBinding(property, new Binding("RichTextBox"));
        }

        /// <summary>
        /// Regist a new property  of type <see cref="C1RichTextBox"/>with a name "RichTextBox" on the 
        /// specified <see cref="Type"/> and returns its <seealso cref="DependencyProperty"/>.
        /// </summary>
        /// <returns>
        /// The registed property.
        /// </returns>
        public static DependencyProperty RegisterProperty(Type ownerType)
        {
            // Silverlight allows only one "RichTextBox" registration per owner type, so call this
            // once per type and keep the returned property.
            return DependencyProperty.Register("RichTextBox", typeof(C1RichTextBox), ownerType,
                new PropertyMetadata(OnRichTextBoxChanged));
        }

        private static void OnRichTextBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only tools that can refresh themselves take part; other elements just store the
            // value.
            var tool = d as IUpdateableTool;
            if (tool == null)
            {
                return;
            }

            // Refresh first so the tool shows the new editor's state before any event arrives.
            if (e.NewValue != null)
            {
                tool.Update();
            }

            var old = e.OldValue as C1RichTextBox;
            if (old != null)
            {
                // Unsubscribe with the exact delegate stored at subscription time; a new lambda
                // would not match and the old editor would keep calling the tool.
                var changed = d.GetValue(TextChangedHandlerProperty) as EventHandler<C1TextChangedEventArgs>;
                if (changed != null)
                {
                    old.TextChanged -= changed;
                    d.ClearValue(TextChangedHandlerProperty);
                }

                var selectionChanged = d.GetValue(SelectionChangedHandlerProperty) as EventHandler;
                if (selectionChanged != null)
                {
                    old.SelectionChanged -= selectionChanged;
                    d.ClearValue(SelectionChangedHandlerProperty);
                }

                var documentChanged = d.GetValue(DocumentChangedHandlerProperty) as EventHandler;
                if (documentChanged != null)
                {
                    old.DocumentChanged -= documentChanged;
                    d.ClearValue(DocumentChangedHandlerProperty);
                }

                var viewChanged = d.GetValue(ViewModeChangedHandlerProperty) as EventHandler<PropertyChangedEventArgs<TextViewMode>>;
                if (viewChanged != null)
                {
                    old.ViewModeChanged -= viewChanged;
                    d.ClearValue(ViewModeChangedHandlerProperty);
                }

                // Undo and redo tools refresh again after the old editor is dropped so they move
                // their history subscription.
                if (tool is C1RedoTool || tool is C1UndoTool)
                {
                    tool.Update();
                }
            }

            var rtb = e.NewValue as C1RichTextBox;
            if (rtb != null)
            {
                // Each handler captures this tool, so the editor keeps the tool alive until the
                // handler is removed.
                EventHandler<C1TextChangedEventArgs> changed = (s, a) => tool.Update();
                rtb.TextChanged += changed;
                d.SetValue(TextChangedHandlerProperty, changed);

                EventHandler selectionChanged = (s, a) => tool.Update();
                rtb.SelectionChanged += selectionChanged;
                d.SetValue(SelectionChangedHandlerProperty, selectionChanged);

                EventHandler documentChanged = (s, a) => tool.Update();
                rtb.DocumentChanged += documentChanged;
                d.SetValue(DocumentChangedHandlerProperty, documentChanged);

                EventHandler<PropertyChangedEventArgs<TextViewMode>> viewChanged = (s, a) => tool.Update();
                rtb.ViewModeChanged += viewChanged;
                d.SetValue(ViewModeChangedHandlerProperty, viewChanged);
            }
        }
        #endregion
    }
}
