/*
 * Keeps each toolbar tool wired to the rich text box it edits. A tool type registers its own
 * "RichTextBox" property through RegisterProperty and binds it through Initialize to the
 * "RichTextBox" path of its data context. Whenever that property changes, OnRichTextBoxChanged
 * unhooks the event handlers stored on the tool for the old box. It then creates new handlers for
 * the new box and stores them in private attached properties, so they can be removed later. Every
 * stored handler calls the tool's Update.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Silverlight = FennoRa;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Implements easy access to the <see cref="DependencyProperty"/> that sets <see cref="C1RichTextBox"/> to tools.
	/// </summary>
	public static class C1RichTextTool
	{

		/// <summary>
		/// Holds the exact delegate that was added to the box's TextChanged event; an anonymous
		/// delegate can only be removed with the same instance, so without this slot the old box
		/// would keep updating the tool.
		/// </summary>
		private static DependencyProperty TextChangedHandlerProperty =
			DependencyProperty.RegisterAttached("TextChangedHandler", typeof(EventHandler<C1TextChangedEventArgs>), typeof(C1RichTextTool), null);

		private static DependencyProperty SelectionChangedHandlerProperty =
			DependencyProperty.RegisterAttached("SelectionChangedHandler", typeof(EventHandler), typeof(C1RichTextTool), null);

		private static DependencyProperty DocumentChangedHandlerProperty =
			DependencyProperty.RegisterAttached("DocumentChangedHandler", typeof(EventHandler), typeof(C1RichTextTool), null);

		private static DependencyProperty ViewModeChangedHandlerProperty =
			DependencyProperty.RegisterAttached("ViewModeHandler", typeof(EventHandler<Silverlight.PropertyChangedEventArgs<TextViewMode>>), typeof(C1RichTextTool), null);

		private static DependencyProperty IsReadOnlyChangedHandlerProperty =
			DependencyProperty.RegisterAttached("IsReadOnlyChangedHandler", typeof(EventHandler), typeof(C1RichTextTool), null);

		/// <summary>
		/// Initializes the specified element.
		/// </summary>
		/// <param name="element">The element to mark as tool.</param>
		/// <param name="property">The property.</param>
		public static void Initialize(FrameworkElement element, DependencyProperty property)
		{
			// The property passed here should be the one returned by RegisterProperty, so that
			// binding updates reach OnRichTextBoxChanged.
			element.SetBinding(property, new System.Windows.Data.Binding("RichTextBox"));
		}

		/// <summary>
		/// Registers the <see cref="DependencyProperty"/> for specified owner type.
		/// </summary>
		/// <param name="ownerType">The type of <see cref="DependencyProperty"/> owner.</param>
		/// <returns>Registered dependency property.</returns>
		public static DependencyProperty RegisterProperty(Type ownerType)
		{
			// Each tool type registers its own property with this callback, so every tool shares
			// the same attach and detach logic.
			return DependencyProperty.Register("RichTextBox", typeof(C1RichTextBox), ownerType,
				new PropertyMetadata(OnRichTextBoxChanged));
		}

		private static void OnRichTextBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
		{
			var tool = d as IUpdateableTool;
			// Refreshes the tool for the new box; when the box is cleared to null no refresh
			// happens here.
			if (a.NewValue != null && tool != null)
				tool.Update();

			var oldReference = a.OldValue as C1RichTextBox;
			if (oldReference != null)
			{
				// Each stored handler is removed from the old box and then cleared, so a later
				// change cannot remove it twice.
				EventHandler<C1TextChangedEventArgs> textChanged = d.GetValue(TextChangedHandlerProperty) as EventHandler<C1TextChangedEventArgs>;
				if (textChanged != null)
				{
					oldReference.TextChanged -= textChanged;
					d.ClearValue(TextChangedHandlerProperty);
				}
				EventHandler selectionChanged = d.GetValue(SelectionChangedHandlerProperty) as EventHandler;
				if (selectionChanged != null)
				{
					oldReference.SelectionChanged -= selectionChanged;
					d.ClearValue(SelectionChangedHandlerProperty);
				}
				EventHandler documentChanged = d.GetValue(DocumentChangedHandlerProperty) as EventHandler;
				if (documentChanged != null)
				{
					oldReference.DocumentChanged -= documentChanged;
					d.ClearValue(DocumentChangedHandlerProperty);
				}
				EventHandler<Silverlight.PropertyChangedEventArgs<TextViewMode>> viewModeChanged =
					d.GetValue(ViewModeChangedHandlerProperty) as EventHandler<Silverlight.PropertyChangedEventArgs<TextViewMode>>;
				if (viewModeChanged != null)
				{
					oldReference.ViewModeChanged -= viewModeChanged;
					d.ClearValue(ViewModeChangedHandlerProperty);
				}
				EventHandler isReadOnlyChanged = d.GetValue(IsReadOnlyChangedHandlerProperty) as EventHandler;
				if (isReadOnlyChanged != null)
				{
					oldReference.IsReadOnlyChanged -= isReadOnlyChanged;
					d.ClearValue(IsReadOnlyChangedHandlerProperty);
				}

				if (tool != null)
				{
					// Undo and redo tools are refreshed again after detaching. When the new value
					// is null, the update above is skipped, and C1UndoTool.Update then sees a null
					// RichTextBox and unsubscribes from its document history.
					if (tool is C1RedoTool || tool is C1UndoTool)
						tool.Update();
				}
			}

			var richTextBox = a.NewValue as C1RichTextBox;
			if (richTextBox != null)
			{
				// Every handler captures the tool and only calls Update, whatever the event
				// arguments.
				EventHandler<C1TextChangedEventArgs> textChanged = delegate { if (tool != null) tool.Update(); };
				richTextBox.TextChanged += textChanged;
				d.SetValue(TextChangedHandlerProperty, textChanged);

				EventHandler selectionChanged = delegate { if (tool != null) tool.Update(); };
				richTextBox.SelectionChanged += selectionChanged;
				d.SetValue(SelectionChangedHandlerProperty, selectionChanged);

				EventHandler documentChanged = delegate { if (tool != null) tool.Update(); };
				richTextBox.DocumentChanged += documentChanged;
				d.SetValue(DocumentChangedHandlerProperty, documentChanged);

				EventHandler<Silverlight.PropertyChangedEventArgs<TextViewMode>> viewModeChanged = delegate
				{
					if (tool != null)
						tool.Update();
				};
				richTextBox.ViewModeChanged += viewModeChanged;
				d.SetValue(ViewModeChangedHandlerProperty, viewModeChanged);

				var control = d as Control;
				// Copy tools keep their enabled state, since copying does not modify a read-only
				// document; all other tools are disabled while the box is read-only.
				if (!(control is C1CopyTool))
				{
					control.IsEnabled = !richTextBox.IsReadOnly;
				}

				EventHandler isReadOnlyChanged = (s, e) =>
				{
					if (!(control is C1CopyTool))
					{
						control.IsEnabled = !richTextBox.IsReadOnly;
					}
				};

				// The read-only handler is attached once, right away.
				richTextBox.IsReadOnlyChanged += isReadOnlyChanged;
				// Stored like the other handlers, so it is removed from this box when the property
				// changes again.
				d.SetValue(IsReadOnlyChangedHandlerProperty, isReadOnlyChanged);
			}
		}
	}
}
