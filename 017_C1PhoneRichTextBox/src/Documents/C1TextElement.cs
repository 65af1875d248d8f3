using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// The base class for all text elements that can be used in <see cref="C1RichTextBox"/>, corresponding to a specific HTML text element.
    /// Text elements encapsulate text and other inline elements and paragraphs.
    /// Text elements are combined in a tree structure to form a hierarchical structure, where the <see cref="C1FlowDocument"/> (which
    /// corresponds to a `body` element in HTML) is the root element.
    /// </summary>
    public class C1TextElement : IEnumerable<C1TextElement>
    {
        /// <summary>
        /// When set, changes to Children do not start their own TextChanging or TextChanged. A
        /// caller that sets it is reporting the change itself.
        /// </summary>
        internal bool PreventCollectionChanged { get; set; }
        /// <summary>
        /// When set, the collection handlers return at once. Parent, Index and the sibling links
        /// are then not updated for that change either.
        /// </summary>
        internal bool UnsafeCollectionChange { get; set; }
        private C1ObservableCollection<C1TextElement> _children = new C1ObservableCollection<C1TextElement>();
        private static int _nextUniqueId;
        private C1TextElementStyle _style;
        private TextGeneration _lastGeneration;
        [ThreadStatic]
        internal static bool? HasSetDefaultValue;
        private StartTag _startTag;
        private EndTag _endTag;
        internal bool HasSetMargin { get; set; }

        /// <summary>
        /// Creates an empty text element.
        /// </summary>
        public C1TextElement()
        {
            // HasSetDefaultValue is ThreadStatic and starts as null on every thread. These shared
            // defaults are therefore assigned again, once, by the first element created on each
            // thread.
            if (HasSetDefaultValue == null)
            {
                ForegroundProperty.DefaultValue = new SolidColorBrush(Colors.Black);
                BorderBrushProperty.DefaultValue = new SolidColorBrush(Colors.Black);
                HasSetDefaultValue = true;
            }

            // Every instance gets a new number from a process-wide counter. FindUniqueId relies on
            // this number being distinct within a tree.
            UniqueId = _nextUniqueId++;
            Style = new C1TextElementStyle();
            // The collection hooks are attached once per instance, here. Every later change to
            // Children relies on them to keep Parent, Index and the sibling links correct.
            HandleCollectionChanges();
        }

        /// <summary>
        /// Gets or sets the background of the element
        /// </summary>
        public Brush Background { get { return GetValue<Brush>(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }

        /// <summary>
        /// Gets or sets the font family used on the element.
        /// If the specified font is unavailable, a default is chosen.
        /// </summary>
        public FontFamily FontFamily { get { return GetValue<FontFamily>(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }

        /// <summary>
        /// Gets or sets the font size of the element, in device-independent pixels.
        /// </summary>
        public double FontSize { get { return GetValue<double>(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }

        /// <summary>
        /// Gets or sets the font style used on the element.
        /// </summary>
        public FontStyle FontStyle { get { return GetValue<FontStyle>(FontStyleProperty); } set { SetValue(FontStyleProperty, value); } }

        /// <summary>
        /// Gets or sets the font weight used on the element.
        /// </summary>
        public FontWeight FontWeight { get { return GetValue<FontWeight>(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }

        /// <summary>
        /// Gets or sets the brush used to draw the textof the element.
        /// </summary>
        public Brush Foreground { get { return GetValue<Brush>(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }

        /// <summary>
        /// Gets or sets the text decorations on the element.
        /// </summary>
        public C1TextDecorationCollection TextDecorations { get { return GetValue<C1TextDecorationCollection>(TextDecorationsProperty); } set { SetValue(TextDecorationsProperty, value); } }

        /// <summary>
        /// Gets or sets the vertical alignment of the element, used primarily for <see cref="C1Span"/> elements.
        /// </summary>
        public C1VerticalAlignment VerticalAlignment { get { return GetValue<C1VerticalAlignment>(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }

        /// <summary>
        /// Gets or sets the line height, i.e. the logical height of a single line of text.
        /// </summary>
        public double LineHeight { get { return GetValue<double>(LineHeightProperty); } set { SetValue(LineHeightProperty, value); } }

        /// <summary>
        /// Gets or sets the space between the element's border and its content, or the element and other elements of the document.
        /// </summary>
        public virtual Thickness Margin { get { return GetValue<Thickness>(MarginProperty); } set { SetValue(MarginProperty, value); HasSetMargin = true; } }

        /// <summary>
        /// Gets or sets the padding, the space between the element's border and its content.
        /// </summary>
        public Thickness Padding { get { return GetValue<Thickness>(PaddingProperty); } set { SetValue(PaddingProperty, value); } }

        /// <summary>
        /// Gets or sets the border thickness of the element
        /// </summary>
        public Thickness BorderThickness { get { return GetValue<Thickness>(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }

        /// <summary>
        /// Gets or sets the corner radius of any border around the element
        /// </summary>
        public CornerRadius CornerRadius { get { return GetValue<CornerRadius>(CornerRadiusProperty); } set { SetValue(CornerRadiusProperty, value); } }

        /// <summary>
        /// Gets or sets the brush used to draw the border around the element
        /// </summary>
        public Brush BorderBrush { get { return GetValue<Brush>(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }

        /// <summary>
        /// Gets or sets the cursor to display when the mouse hovers over the element
        /// </summary>
        public Cursor Cursor { get { return GetValue<Cursor>(CursorProperty); } set { SetValue(CursorProperty, value); } }

        /// <summary>
        /// Gets or sets the tooltip to display when the mouse hovers over the element
        /// </summary>
        public object ToolTip { get { return GetValue<object>(ToolTipProperty); } set { SetValue(ToolTipProperty, value); } }

        /// <summary>
        /// Gets or sets whether this element is editable or not
        /// </summary>
        public virtual bool IsEditable { get { return GetValue<bool>(IsEditableProperty); } set { SetValue(IsEditableProperty, value); } }

        /// <summary>
        /// Gets or sets the visibility of the element.
        /// </summary>
        public C1Visibility Visibility { get { return GetValue<C1Visibility>(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }

        /// <summary>
        /// Gets or sets the width to allocate for the element, if its type supports this styling property.
        /// </summary>
        public C1Length Width
        {
            get { return GetValue<C1Length>(WidthProperty); }
            set
            {
				var val = value;
                // Width is clamped only by bounds given in pixels. Bounds in other units are left
                // to layout. For example, with MinWidth at 100px and MaxWidth at 300px, a value of
                // 50px is stored as 100px and 400px is stored as 300px.
                if (MinWidth.UnitType == C1LengthUnitType.Pixel)  
				{
					// The minimum is applied first and the maximum second. If the bounds conflict,
					// MaxWidth wins.
					val = C1Length.Max(MinWidth, value);
				}
				if (MaxWidth.UnitType == C1LengthUnitType.Pixel)  
				{
					val = C1Length.Min(val, MaxWidth);
				}
				SetValue(WidthProperty, val);
            }
        }

        /// <summary>Gets or sets the height to allocate for the element, if its type supports this styling property.</summary>
        public C1Length Height
        {
            get { return GetValue<C1Length>(HeightProperty); }
            set
            {
                var val = value;
                if (MinHeight.UnitType == C1LengthUnitType.Pixel)
                {
                    val = C1Length.Max(MinHeight, value);
                }
                if (MaxHeight.UnitType == C1LengthUnitType.Pixel)
                {
                    val = C1Length.Min(val, MaxHeight);
                }
                SetValue(HeightProperty, val);
            }
        }

        /// <summary>
        /// Gets or sets the maximum width to allocate for the element, if its type supports styling properties. If a value is given also for <see cref="Width"/>, <see cref="Width"/> is used instead.
        /// </summary>
        public C1Length MaxWidth
        {
            get { return GetValue<C1Length>(MaxWidthProperty); }
            set
            {
                SetValue(MaxWidthProperty, value);
                if (value.UnitType == C1LengthUnitType.Pixel)
                {
                    // Setting a pixel maximum clamps the stored Width at once. For example, Width
                    // 400px with a new MaxWidth of 250px becomes 250px.
                    SetValue(WidthProperty, C1Length.Min(Width, value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum height to allocate for the element, if its type supports styling properties. If a value is given also for <see cref="Height"/>, <see cref="Height"/> is used instead.
        /// </summary>
        public C1Length MaxHeight
        {
            get { return GetValue<C1Length>(MaxHeightProperty); }
            set
            {
                SetValue(MaxHeightProperty, value);
                if (value.UnitType == C1LengthUnitType.Pixel)
                {
                    // MaxHeight clamps the stored Height as soon as it is set in pixels, the same
                    // way as for width.
                    SetValue(HeightProperty, C1Length.Min(Height, value));
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum width to allocate for the element, if its type supports styling properties.
        /// </summary>
        public C1Length MinWidth
        {
            get { return GetValue<C1Length>(MinWidthProperty); }
            set
            {
                SetValue(MinWidthProperty, value);
                if (value.UnitType == C1LengthUnitType.Pixel)
                {
                    // Setting a pixel minimum raises the stored Width if it is smaller. For
                    // example, Width 80px with MinWidth 120px becomes 120px.
                    SetValue(WidthProperty, C1Length.Max(value, Width));
                }
            }
        }

        /// <summary>
        /// Gets or sets the minimum height to allocate for the element, if its type supports styling properties.
        /// </summary>
        public C1Length MinHeight
        {
            get { return GetValue<C1Length>(MinHeightProperty); }
            set
            {
                SetValue(MinHeightProperty, value);
                if (value.UnitType == C1LengthUnitType.Pixel)
                {
                    // MinHeight raises the stored Height as soon as it is set in pixels, the same
                    // way as for width.
                    SetValue(HeightProperty, C1Length.Max(value, Height));
                }
            }
        }

        /// <summary>
        /// Gets the child elements of this text element, in order from first child to last.
        /// </summary>
        public Collection<C1TextElement> Children { get { return _children; } }

        /// <summary>
        /// Gets the index of this element in its parent Children collection
        /// </summary>
        public int Index { get; internal set; }

        /// <summary>
        /// Gets whether the element is collapsed, i.e. if or one of its ancestral elements is set to be not visible
        /// </summary>
        public bool IsCollapsed
        {
            get
            {
                for (var el = this; el != null; el = el.Parent)
                {
                    object val;
                    // Only explicit values are checked, on this element and each ancestor.
                    // VisibilityProperty is not inherited, so GetValue would not report an
                    // ancestor's Collapsed.
                    if (el.Style.TryGetValue(VisibilityProperty, out val) && val.Equals(C1Visibility.Collapsed))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets the unique identifier of this specific element
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the html tag name of this specific element
        /// </summary>
        public string Name { get; set; }

		/// <summary>
        /// Gets a text pointer to the start of the element's contents.
        /// </summary>
        public virtual C1TextPointer ContentStart { get { return new C1TextPointer(this, 0); } }

        /// <summary>
        /// Gets a text pointer to the end of the element's contents.
        /// </summary>
        public virtual C1TextPointer ContentEnd { get { return new C1TextPointer(this, Children.Count); } }

        /// <summary>
        /// Gets a text range spanning the conteents of the element.
        /// </summary>
        public C1TextRange ContentRange { get { return new C1TextRange(ContentStart, ContentEnd); } }

        /// <summary>
        /// Gets a text pointer to the start tag of this element.
        /// </summary>
        public StartTag StartTag { get { return _startTag ?? (_startTag = new StartTag(this)); } }

		/// <summary>
        /// Gets a text pointer to the end tag of this element.
        /// </summary>
        public EndTag EndTag { get { return _endTag ?? (_endTag = new EndTag(this)); } }

        /// <summary>
        /// Gets the parent element of this text element, if any.
        /// </summary>
        public C1TextElement Parent { get; internal set; }

        /// <summary>
        /// Gets the previous element in the same parent, if any.
        /// </summary>
        public C1TextElement PreviousSibling { get; internal set; }
        
        /// <summary>
        /// Gets the next element in the same parent, if any.
        /// </summary>
        public C1TextElement NextSibling { get; internal set; }

        /// <summary>
        /// Gets whether this element has no child elements.
        /// </summary>
        public bool IsLeaf { get { return Children.Count == 0; } }

        /// <summary>
        /// Gets whether this element is the root element of its document.
        /// </summary>
        public bool IsRoot { get { return Parent == null; } }

        /// <summary>
        /// An event fired when the collection of children changes
        /// </summary>
        public event NotifyCollectionChangedEventHandler ChildrenChanged;

        /// <summary>
        /// This is raised after Parent, Index and the sibling links have been updated, so handlers
        /// see a consistent tree.
        /// </summary>
        private void OnChildrenChanged(NotifyCollectionChangedEventArgs args) {
            if (ChildrenChanged != null)
                ChildrenChanged(this, args);
        }

        /// <summary>
        /// An event fired when the text in the element/document is about to change
        /// </summary>
        public event EventHandler<C1TextChangedEventArgs> TextChanging;

        /// <summary>
        /// Invokes the <see cref="TextChanging"/> event, and ensures the <see cref="PreventCollectionChanged"/> flag is set to
        /// ignore future collection changed events.
        /// </summary>
        /// <param name="args"></param>
        protected virtual void OnTextChanging(C1TextChangedEventArgs args)
        {
            // The events being handled internally for enabling undo/redo functionality (TextChanging and TextChanged) are both
            // bound to the node closest to the document root that changed.
            // Once a change propagates to a level closer to the document root, the root element LastGeneration property needs
            // to be updated with the transform and point to a new generation, or the changes will not be added to the undo stack.
            // This is implemented in OnTextChanged().
            // The editing API will directly modify the collection of children to make modifications easier and quicker, but this
            // firers many events in the subtree which is not what we want.
            // Changes will still need to propagate through TextChanging and TextChanged events, and only one event should be fired
            // for them. Therefore, in the TextChanging event, we turn on the PreventCollectionChanged property,
            // which will prevent further (automatic) changes from firing new notifications to subscribed event handlers.
            // In OnTextChanged, the flag is turned off again so the API can continue working normally.
            // This is not safe for multi-threaded access however, since the TextChanging event could be fired from multiple threads,
            // but this will work normally when the editing API is modifying the collection outside an event handler context.
            PreventCollectionChanged = true;
            // TextChanging bubbles to the root, and the sender is always the element where the
            // change starts.
            for (var curr = this; curr != null; curr = curr.Parent)
                if (curr.TextChanging != null)
                    curr.TextChanging(this, args);
        }

        /// <summary>
        /// An event fired when the text in the element/document has changed
        /// </summary>
        public event EventHandler<C1TextChangedEventArgs> TextChanged;

        internal event EventHandler<C1TextChangedEventArgs> PreviewTextChanged;

        /// <summary>
        /// Invokes the <see cref="TextChanged"/> event.
        /// </summary>
        /// <param name="args"></param>
        protected void OnTextChanged(C1TextChangedEventArgs args)
        {
            // See OnTextChanging() method for an explanation about LastGeneration and the PreviewTextChanged event.
            // The event provides a higher-level API for handling text change events when only one handler is needed.
            var root = Root;
            // Each change that carries a transform closes the current generation of the root and
            // starts a new one. Without this step the change is not linked into the undo chain.
            // The transform is always stored on the root, even when a nested element changed.
            if (args.TextTransform != null)
            {
                root.LastGeneration.Transform = args.TextTransform;
                args.TextTransform.Next = new TextGeneration(root);
                root._lastGeneration = args.TextTransform.Next;
            }

            // PreviewTextChanged is raised only on the root and before the bubbling TextChanged
            // handlers, with the root as sender.
            if (root.PreviewTextChanged != null)
                root.PreviewTextChanged(Root, args);

            // The event bubbles from this element to the root. Unlike TextChanging, the sender is
            // the element whose handler is being invoked.
            for (var curr = this; curr != null; curr = curr.Parent)
                if (curr.TextChanged != null)
                    curr.TextChanged(curr, args);

            // Restoring flag modified in OnTextChanging()
            PreventCollectionChanged = false;
        }

        /// <summary>
        /// This is the single path the editing operations use. It raises one TextChanging, applies
        /// the change while collection notifications are suppressed, and then raises one
        /// TextChanged that carries undo and redo.
        /// </summary>
        internal void TextChange(TextChangedAction action, C1TextRange range, TextTransform transform, Action<C1TextPointer> undo, Action<C1TextPointer> redo, Action change)
        {
            var args = new C1TextChangedEventArgs(this, action, range, transform, undo, redo);
            OnTextChanging(args);
            change();
            OnTextChanged(args);
        }

        /// <summary>
        /// Splits the text element at a given insertion point, so the element is divided into two copies of itself with identical
        /// text syles, before and after.
        /// </summary>
        /// <param name="offset">The insertion point to split at, relative to the start of this element.</param>
        /// <param name="splitEdges">If true, when no actual split is needed (because splitting at the beginning or end of the span), a new element is inserted before/after this element.</param>
        /// <returns>A text pointer representing the split point.</returns>
        public virtual C1TextPointer Split(int offset, bool splitEdges)
        {
            // Only elements that have a parent can be split, because the new half is inserted into
            // the parent.
            if (Parent == null)
                throw new InvalidOperationException("Root element cannot be split.");

            // If the split point is at or past the end and no edge split is requested, nothing
            // changes. The result is the position after this element in its parent.
            if (offset >= ContentEnd.Offset && !splitEdges)
                return new C1TextPointer(Parent, Index + 1);

            // A split at offset 0 without splitEdges returns the position before this element, and
            // nothing is modified.
            if (offset == 0 && !splitEdges)
                return new C1TextPointer(Parent, Index);

            var newElement = CreateNewElement();
            // The new half starts with a copy of this element's style, so later changes to either
            // half do not affect the other.
            newElement.Style = new C1TextElementStyle(Style);

            // Undo joins the two halves back together. Redo splits again at the same offset with
            // the same splitEdges flag. The pointer passed in selects the element to act on, so
            // the actions work on whatever element occupies that position when they are replayed.
            TextChange(TextChangedAction.Insert, new C1TextRange(new C1TextPointer(this, offset), new C1TextPointer(this, offset) { InsertBefore = true }), new SplitTransform(this, newElement, Parent, offset, Index), p => p.Element.JoinSibling(), p => p.Element.Split(offset, splitEdges), () =>
            {
                // The new element is not yet in the tree, so its own collection notifications are
                // muted. The whole split is reported once through TextChange.
                newElement.PreventCollectionChanged = true;
                var i = offset;
                // i never changes. The loop keeps taking the child at offset until Children.Count
                // falls to offset. For example, with 5 children and offset 2, children 2, 3 and 4
                // move to the new element in order.
                while (i < Children.Count)
                {
                    var c = Children[offset];
                    Children.RemoveAt(offset);
                    newElement.Children.Add(c);
                }
                newElement.PreventCollectionChanged = false;

                Parent.PreventCollectionChanged = true;
                // The new element is inserted right after this one. Index still refers to this
                // element, so the returned pointer, Index + 1, lands between the two halves.
                Parent.Children.Insert(Index + 1, newElement);
                Parent.PreventCollectionChanged = false;
            });

            // The returned pointer is between the two halves in the parent. This element's Index
            // is unchanged by the split.
            return new C1TextPointer(Parent, Index + 1);
        }

        /// <summary>
        /// Joins the following sibling element into this element, removing it from the parent.
        /// The elements must have the same type.
        /// </summary>
        public virtual void JoinSibling()
        {
            // A join needs a following sibling to absorb.
            if (NextSibling == null)
                throw new InvalidOperationException("Invalid join: this element doesn't have a following sibling");

            // A join requires identical runtime types. Otherwise the merged element could hold
            // children it does not allow, or the style could mean something different.
            if (GetType() != NextSibling.GetType())
                throw new InvalidOperationException("Invalid join: next sibling has a different type");

            // The old content length is kept as the split offset for undo, because after the join
            // ContentEnd includes the sibling's children.
            var oldEnd = ContentEnd.Offset;
            // The sibling's style is copied before the join, because the sibling is discarded and
            // its style would otherwise be lost to undo.
            var oldStyle = new C1TextElementStyle(NextSibling.Style);
            TextChange(TextChangedAction.Remove, new C1TextRange(ContentEnd, NextSibling.ContentStart), new JoinTransform(this, Parent, NextSibling, oldEnd, Index), 
                p =>
                {
                    // Undo splits at the old boundary. The new right half copies this element's
                    // style, so lines 481 to 486 reshape it toward the style the sibling had.
                    var p2 = p.Element.Split(oldEnd, true);
                    var newEl = p2.Element.Children[p2.Offset];
                    // Keys that the sibling did not have are cleared. ToList is needed because
                    // ClearValue removes entries from the dictionary being enumerated.
                    foreach (var kv in newEl.Style.ToList())
                        if (!oldStyle.ContainsKey(kv.Key))
                            newEl.ClearValue(kv.Key);
                    // Keys missing on the new half, or holding a different value, are set to the
                    // value the sibling had.
                    foreach (var kv in oldStyle)
                        if (!newEl.Style.ContainsKey(kv.Key) || !Equals(newEl.Style[kv.Key], kv.Value))
                            newEl.SetValue(kv.Key, kv.Value);
                }, 
                p => p.Element.JoinSibling(), () =>
                {
                    // The sibling's children are copied to a list and cleared quietly first. An
                    // element added here while still in the sibling's collection would have two
                    // parents.
                    var r = NextSibling.Children.ToList();
                    NextSibling.PreventCollectionChanged = true;
                    NextSibling.Children.Clear();
                    NextSibling.PreventCollectionChanged = false;

                    foreach (var c in r)
                        Children.Add(c);

                    Parent.PreventCollectionChanged = true;
                    // The now-empty sibling is removed by position. It is always at Index + 1
                    // because the join only acts on NextSibling.
                    Parent.Children.RemoveAt(Index + 1);
                    Parent.PreventCollectionChanged = false;
                });
        }

        /// <summary>
        /// Creates a new instance of this element type.
        /// </summary>
        /// <returns></returns>
        public virtual C1TextElement CreateNewElement()
        {
            // The default instance is created through reflection. A subclass without a public
            // parameterless constructor must override this method.
            var constructor = GetType().GetConstructor(Type.EmptyTypes);
            if (constructor == null)
                throw new InvalidOperationException("C1TextElement subclasses should have default constructors or override the CreateNewElement method.");

            return constructor.Invoke(null) as C1TextElement;
        }

        /// <summary>
        /// Splits the text element at a given insertion point, so the element is divided into two copies of itself with identical
        /// text styles, before and after.
        /// </summary>
        /// <param name="offset">The insertion point to split at, relative to the start of this element.</param>
        /// <returns>A text pointer representing the split point.</returns>
        public C1TextPointer Split(int offset)
        {
            return Split(offset, false);
        }

        /// <summary>
        /// Removes children from the children collection.
        /// </summary>
        /// <param name="start">Index of first element to remove.</param>
        /// <param name="count">Number of children to remove.</param>
        public virtual void Remove(int start, int count)
        {
            // Removal stops at the end of the collection, so a count larger than the remaining
            // children is tolerated.
            for (int i = 0; i < count && start < Children.Count; i++)
                Children.RemoveAt(start);
        }

        /// <summary>
        /// Remove this element from its parent.
        /// </summary>
        public void Remove()
        {
            Parent.Remove(Index, 1);
        }

        /// <summary>
        /// Gets an enumerator for the child elements of this element
        /// </summary>
        /// <returns></returns>
        public IEnumerator GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        IEnumerator<C1TextElement> IEnumerable<C1TextElement>.GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        /// <summary>
        /// Gets a list of the current text element's parent tree
        /// </summary>
        /// <returns>List of parent elements, from document root to direct parent</returns>
        public List<C1TextElement> GetParents()
        {
            var result = new List<C1TextElement>();
            AddParents(result);
            // AddParents collects ancestors from the nearest upward, so the list is reversed to
            // run from the root to the direct parent.
            result.Reverse();
            return result;
        }

        internal void AddParents(List<C1TextElement> parents)
        {
            var curr = Parent;
            while (curr != null)
            {
                parents.Add(curr);
                curr = curr.Parent;
            }
        }

        /// <summary>
        /// Gets the root element of this element, usually the active C1FlowDocument of the <see cref="C1RichTextBox"/>.
        /// </summary>
        public C1TextElement Root
        {
            get
            {
                var curr = this;
                while (curr.Parent != null)
                    curr = curr.Parent;
                return curr;
            }
        }

        /// <summary>
        /// Gets the style (styling properties) of this element
        /// </summary>
        public C1TextElementStyle Style { get { return _style; } internal set { _style = value; } }

        /// <summary>
        /// Gets the value of a styling property, taking into account parent properties if not overridden.
        /// </summary>
        /// <typeparam name="T">The expected type of the value</typeparam>
        /// <param name="prop">The styling property to query</param>
        /// <returns>The value of the given styling property</returns>
        public T GetValue<T>(StyleProperty prop)
        {
            object value;
            // The element's own value wins. After that, an inherited property falls back to the
            // nearest ancestor that sets it, and otherwise to the property default.
            if (Style.TryGetValue(prop, out value))
                return (T)value;

            if (Parent != null && prop.Inherited)
                return Parent.GetValue<T>(prop);

            return (T)prop.DefaultValue;
        }

        /// <summary>
        /// Sets the value of a styling property, and performs the change by notifying the root element.
        /// </summary>
        /// <typeparam name="T">The type of the property value</typeparam>
        /// <param name="prop">The styling property to set</param>
        /// <param name="value">The value of the property</param>
        public void SetValue<T>(StyleProperty prop, T value)
        {
            var hasVal = Style.ContainsKey(prop);
            Action<C1TextPointer> undo;
            if (hasVal)
            {
                var oldValue = (T)Style[prop];
                // Setting an equal value raises no events and records no undo step.
                if (Equals(oldValue, value))
                    return;
                undo = p => p.Element.SetValue(prop, oldValue);
            }
            else
            {
                // For a property that was not set before, undo removes the key rather than storing
                // the value it had through inheritance or the default. Inheritance then applies
                // again.
                undo = p => p.Element.Style.Remove(prop);
            }
            var args = new C1TextChangedEventArgs(this, prop, undo, p => p.Element.SetValue(prop, value));
            OnTextChanging(args);
            Style[prop] = value;
            // HasSetMargin records that a margin was set explicitly, even when the value equals
            // the default.
            if (prop == MarginProperty)
                HasSetMargin = true;
            OnTextChanged(args);
        }

        internal void InternalSetValue<T>(StyleProperty prop, T value)
        {
            // This sets the value without raising events or recording undo.
            Style[prop] = value;
            if (prop == MarginProperty)
                HasSetMargin = true;
        }

        /// <summary>
        /// Clears the value of a styling property.. If the property is inheritable, the inherited value can be used. Otherwise, the default value of the styling property type is used.
        /// </summary>
        /// <param name="prop"></param>
        public void ClearValue(StyleProperty prop)
        {
            // Clearing an unset property raises no events and records no undo step.
            if (!Style.ContainsKey(prop))
                return;

            var oldValue = Style[prop];
            var args = new C1TextChangedEventArgs(this, prop, p => p.Element.SetValue(prop, oldValue), p => p.Element.ClearValue(prop));
            OnTextChanging(args);
            Style.Remove(prop);
            // Clearing the margin resets HasSetMargin, so the element counts as having no explicit
            // margin again.
            if (prop == MarginProperty)
                HasSetMargin = false;
            OnTextChanged(args);
        }

        /// <summary>
        /// Enumerates all the elements in the subtree of this element
        /// </summary>
        public IEnumerable<C1TextElement> EnumerateSubtree()
        {
            var q = new Stack<C1TextElement>();
            q.Push(this);
            while(q.Count > 0)
            {
                var curr = q.Pop();
                // Children are pushed in reverse, so the first child is popped first. The result
                // is a pre-order walk in document order, starting with this element.
                foreach (var c in Enumerable.Reverse(curr.Children))
                    q.Push(c);
                yield return curr;
            }
        }

        /// <summary>
        /// Enumerates all the elements in the subtree of this element using <see cref="C1TextPointer"/> navigation methods.
        /// </summary>
        public IEnumerable<C1TextElement> Enumerate(LogicalDirection dir)
        {
            // This walk goes through text pointers, so it follows document positions rather than
            // the Children list.
            var off = dir == LogicalDirection.Forward ? 1 : -1;
            var pointer = ContentStart.GetPositionAtOffset(off);
            while (pointer != null)
            {
                // An element is yielded when the pointer reaches its content start.
                if (pointer == pointer.Element.ContentStart)
                    yield return pointer.Element;

                // At a leaf, the pointer jumps to the far end of its content. Leaf content is then
                // crossed in one step instead of one offset at a time.
                if (pointer.Element.IsLeaf && pointer != pointer.Element.ContentStart && dir == LogicalDirection.Backward)
                    pointer = pointer.Element.ContentStart;
                else if (pointer.Element.IsLeaf && pointer != pointer.Element.ContentEnd && dir == LogicalDirection.Forward)
                    pointer = pointer.Element.ContentEnd;
                else
                    pointer = pointer.GetPositionAtOffset(off);
            }
        }

        /// <summary>
        /// Creates a copy of this element, including child elements.
        /// </summary>
        /// <returns></returns>
        public virtual C1TextElement Clone()
        {
            var result = ShallowClone();
            // The copied children are added without events, because the clone is not part of any
            // document that records undo.
            result.PreventCollectionChanged = true;
            foreach (var c in Children)
                result.Children.Add(c.Clone());
            result.PreventCollectionChanged = false;
            // HasSetMargin is copied here, so a deep clone keeps the explicit-margin flag.
            result.HasSetMargin = HasSetMargin;
            return result;
        }

        /// <summary>
        /// Creates a copy of this element, not including child elements.
        /// </summary>
        /// <returns></returns>
        public virtual C1TextElement ShallowClone()
        {
            var result = CreateNewElement();
            // The style dictionary is copied, not shared, so the original and the clone can be
            // styled independently.
            result.Style = new C1TextElementStyle(Style);
            result.Id = Id;
            result.Name = Name;
            return result;
        }

        int _uniqueId;

        internal int UniqueId
        {
          get { return _uniqueId; }
          private set { _uniqueId = value; }
        }

        internal C1TextElement FindUniqueId(int id)
        {
            // The subtree is searched in pre-order, and the first element with the given id is
            // returned, or null.
            return EnumerateSubtree().FirstOrDefault(e => e.UniqueId == id);
        }

        internal uint FontWeightCode { get { return GetCodedValue<uint>(FontWeightProperty); } }

        internal uint FontStyleCode { get { return GetCodedValue<uint>(FontStyleProperty); } }

        internal uint FontFamilyCode { get { return GetCodedValue<uint>(FontFamilyProperty); } }

        /// <summary>
        /// This lookup follows the same order as GetValue, but reads the encoded dictionary and the
        /// encoded default.
        /// </summary>
        internal T GetCodedValue<T>(StyleProperty prop)
        {
            object value;
            if (Style.CodedDictionary.TryGetValue(prop, out value))
                return (T)value;

            if (Parent != null && prop.Inherited)
                return Parent.GetCodedValue<T>(prop);

            return (T)prop.CodedDefaultValue;
        }

        internal C1TextElementStyle ComputedStyle
        {
            get
            {
                var ret = new C1TextElementStyle(Style);
                // GetParents returns the root first, so after Reverse the nearest ancestor is
                // checked first. An inherited key is taken from the closest element that sets it,
                // and the element's own keys always win.
                foreach (var p in Enumerable.Reverse(GetParents()))
                    foreach (var kv in p.Style)
                        if (kv.Key.Inherited && !ret.ContainsKey(kv.Key))
                            ret[kv.Key] = kv.Value;
                return ret;
            }
        }

        internal virtual object GetContent(int index)
        {
            return null;
        }

        internal virtual object GetContent(int start, int count)
        {
            return null;
        }

        internal virtual void SetContent(int index, object content)
        {
        }

        /// <summary>
        /// When the first child is a C1Block, content only counts if the distance is greater than
        /// 2. Otherwise any nonzero distance counts.
        /// </summary>
        internal bool HasContent { get { return ContentEnd.DistanceTo(ContentStart) > (Children.FirstOrDefault() is C1Block ? 2 : 0); } }

        internal TextGeneration LastGeneration
        {
            get
            {
                var root = Root;
                // The generation chain lives only on the root and is created on first use. Every
                // element in a tree therefore shares one undo history.
                if(root._lastGeneration == null)
                    root._lastGeneration = new TextGeneration(root);
                return root._lastGeneration;
            }
        }

        /// <summary>
        /// Indicates whether the current element type allows a child element of the given type.
        /// </summary>
        /// <param name="type">Type of element to evaluate as a potential child of this one</param>
        /// <returns>true if types are compatible</returns>
        public virtual bool IsValidChild(Type type) { return false; }

        /// <summary>
        /// Groups together a contiguous subset of children into their own intermediary element
        /// </summary>
        public void Group(C1TextElement parent, int start, int count)
        {
            // A group of zero children is a no-op. This avoids inserting an empty wrapper and
            // recording an undo step for it.
            if (count == 0)
                return;

            // This copy is the template for redo. Each redo uses a further ShallowClone, because
            // the parent element passed in ends up inside the tree and cannot be inserted twice.
            var parentCopy = parent.ShallowClone();

            // Undo ungroups the element left at the start index. Redo regroups the same index
            // range into a fresh copy of the original wrapper.
            TextChange(TextChangedAction.Replace, new C1TextRange(new C1TextPointer(this, start), new C1TextPointer(this, start + count) {InsertBefore = true}), new GroupTransform(this, parent, start, count), p => p.Element.Children[p.Offset].UnGroup(), 
                p => p.Element.Group(parentCopy.ShallowClone(), start, count), () =>
            {
                // The children are copied to a list before Remove changes the collection. Skip and
                // Take are lazy and would otherwise read the shifted collection.
                var retained = Children.Skip(start).Take(count).ToList();
                Remove(start, count);
                retained.ForEach(e => parent.Children.Add(e));
                // The wrapper takes the position of the first grouped child. For example, grouping
                // children 2 to 4 of 6 leaves 4 children, with the wrapper at index 2.
                Children.Insert(start, parent);
            });
        }

        /// <summary>
        /// Removes the current element and returns its contents to the parent
        /// </summary>
        public void UnGroup()
        {
            // The root has nothing to return its children to, so ungrouping it is a no-op.
            if (Parent == null)
                return;

            // Index and Parent are captured first, because removing this element from its parent
            // resets both.
            var index = Index;
            var parent = Parent;
            var count = Children.Count;
            // The shallow copy keeps the wrapper's style, Id and Name, so undo can regroup the
            // same children into an equivalent element.
            var thisCopy = ShallowClone();

            parent.TextChange(TextChangedAction.Replace, new C1TextRange(new C1TextPointer(parent, index), new C1TextPointer(parent, index + 1)), new UngroupTransform(this, Parent, index, count), p => p.Element.Group(thisCopy.ShallowClone(), index, count), 
                p => p.Element.Children[index].UnGroup(), () =>
            {
                // The wrapper is removed before its children are inserted at its old index. This
                // keeps their order, starting at index.
                parent.Remove(index, 1);
                var currIdx = index;
                foreach (var c in Children)
                {
                    parent.Children.Insert(currIdx, c);
                    currIdx++;
                }
            });   
        }

        void HandleCollectionChanges()
        {
            C1TextChangedEventArgs textChangedArgs = null;
            // The end pointer has InsertBefore set, so a range over a child span is anchored on
            // both sides of the changed indices and can be tested for emptiness.
            Func<int, int, C1TextRange> range = (start, end) => new C1TextRange(new C1TextPointer(this, start), new C1TextPointer(this, end) { InsertBefore = true });

            // This runs before the collection is modified. The undo and redo arguments are built
            // here so the clones and subtrees they capture reflect the state before the change.
            // OnTextChanging sets PreventCollectionChanged, and line 905 clears it again, so the
            // matching CollectionChanged handler still raises TextChanged for this direct edit.
            _children.CollectionChanging += (s, e) =>
            {
                // When the editing API (TextChange) is already reporting the change as one event,
                // the per-child notifications are suppressed here. Otherwise one split or join
                // would record many undo steps.
                if (PreventCollectionChanged || UnsafeCollectionChange)
                    return;

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // The added item is cloned now, and cloned again on each redo. Later edits
                        // to the live element therefore never alter what redo inserts, and each
                        // redo gets a fresh element that has no parent yet.
                        var itemClone = (e.NewItems[0] as C1TextElement).Clone();
                        textChangedArgs = new C1TextChangedEventArgs(this, TextChangedAction.Add, range(e.NewStartingIndex,
                            e.NewStartingIndex), new InsertTransform(this, e.NewStartingIndex, e.NewItems.Count), p => p.Element.Remove(p.Offset, 1), 
                            p => p.Element.Children.Insert(p.Offset, itemClone.Clone()));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        var removedItems = Enumerable.Empty<C1TextElement>();
                        // The removed subtrees are gathered while the items are still in Children.
                        // After the CollectionChanged handler runs, their Parent and sibling links
                        // are cleared.
                        for (int i = 0; i < e.OldItems.Count; i++)
                            removedItems = removedItems.Concat(Children[e.OldStartingIndex + i].EnumerateSubtree());

                        var rmItemClone = (e.OldItems[0] as C1TextElement).Clone();
                        textChangedArgs = new C1TextChangedEventArgs(this, TextChangedAction.Remove, range(e.OldStartingIndex,
                            e.OldStartingIndex + e.OldItems.Count), new RemoveTransform(this, e.OldStartingIndex, e.OldItems.Count, removedItems), 
                            p => p.Element.Children.Insert(p.Offset, rmItemClone.Clone()), p => p.Element.Remove(p.Offset, 1));
                        break;
                    case NotifyCollectionChangedAction.Replace:
                         var oldItemClone = (e.OldItems[0] as C1TextElement).Clone();
                         var newItemClone = (e.NewItems[0] as C1TextElement).Clone();
                        textChangedArgs = new C1TextChangedEventArgs(this, TextChangedAction.Replace, range(e.NewStartingIndex, e.NewStartingIndex + 1), new ReplaceTransform(this, e.NewStartingIndex, Children[e.NewStartingIndex].EnumerateSubtree()), 
                            p => p.Element.Children[p.Offset] = oldItemClone.Clone(), p => p.Element.Children[p.Offset] = newItemClone.Clone());
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        // Every child is cloned before the collection is cleared, so undo can
                        // re-add copies in the same order.
                        var oldItems = Children.Select(el => el.Clone()).ToList();
                        textChangedArgs = new C1TextChangedEventArgs(this, TextChangedAction.Remove, range(0, Children.Count), new RemoveTransform(this, 0, oldItems.Count, this.EnumerateSubtree()), 
                            p => oldItems.ForEach(el => Children.Add(el.Clone())), p => p.Element.Children.Clear());
                        break;
                }
                OnTextChanging(textChangedArgs);

                // This resets the flag that OnTextChanging just set. Without it, the
                // CollectionChanged handler would skip OnTextChanged, and the TextChanging event
                // would never get its matching TextChanged.
                PreventCollectionChanged = false;
            };

            _children.CollectionChanged += (s, e) =>
            {
                if (UnsafeCollectionChange)
                    return;

                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        foreach (var item in e.NewItems as IEnumerable)
                            (item as C1TextElement).Parent = this;
                        break;
                    case NotifyCollectionChangedAction.Replace:
                        (e.NewItems[0] as C1TextElement).Parent = this;
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        foreach (var c in Children)
                            c.Parent = this;
                        break;
                }

                // Removed or replaced items are detached, so they no longer point into this tree
                // through Parent, Index or their siblings.
                if (e.OldItems != null)
                {
                    foreach (var c in e.OldItems as IEnumerable)
                    {
                        (c as C1TextElement).Parent = null;
                        (c as C1TextElement).Index = 0;
                        (c as C1TextElement).PreviousSibling = null;
                        (c as C1TextElement).NextSibling = null;
                    }
                }

                var i = 0;
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        i = e.NewStartingIndex;
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        i = e.OldStartingIndex;
                        break;
                }
				
                // Relinking starts one slot before the changed index, so the previous sibling's
                // NextSibling is updated too. For example, an add at index 3 starts at i = 2 with
                // last = Children[1], then rewrites Index and the sibling links for 2 onward.
                // Replace and Reset start at 0.
                i = Math.Max(i - 1, 0);
                C1TextElement curr, last = (i > 0 ? Children[i - 1] : null);
                for(; i < Children.Count; i++)
                {
                    curr = Children[i];
                    curr.Index = i;
                    curr.PreviousSibling = last;
                    curr.NextSibling = null;
                    if (last != null)
                        last.NextSibling = curr;
                    last = curr;
                }
                OnChildrenChanged(e);

                // PreventCollectionChanged is still true when the change comes from TextChange or
                // a clone or split helper. In that case the caller raises TextChanged itself,
                // once.
                if(!PreventCollectionChanged)
                    OnTextChanged(textChangedArgs);
                // The pending arguments are cleared, so a later suppressed change cannot reuse
                // them.
                textChangedArgs = null;
            };
        }

        #region Styling properties

        // HTML-like
        /// <summary>
        /// A styling property corresponding to the font-family property, containing either one or several types of fonts.
        /// The styling engine will pick the best available font or use a fallback for fonts that are unavailable.
        /// </summary>
        public static readonly StyleProperty FontFamilyProperty = StyleProperty.Create(TextHelper.DefaultFontFamily, TextHelper.EncodeFamily, TextHelper.DecodeFamily);
        /// <summary>
        /// A styling property corresponding to the font-style property, containing the font style (usually normal or italic) of the element.
        /// </summary>
        public static readonly StyleProperty FontStyleProperty = StyleProperty.Create(FontStyles.Normal, TextHelper.EncodeStyle, TextHelper.DecodeStyle);
        /// <summary>
        /// A styling property corresponding to the font-weight property, containing the font weight (usually normal or bold) of the element.
        /// </summary>
		public static readonly StyleProperty FontWeightProperty = StyleProperty.Create(FontWeights.Normal, TextHelper.EncodeWeight, TextHelper.DecodeWeight);
        /// <summary>
        /// A styling property corresponding to the font-size property, containing the font size in device-independent pixels.
        /// </summary>
		public static readonly StyleProperty FontSizeProperty = new StyleProperty(11d, v => Math.Max((double)v, 1));
        /// <summary>
        /// A styling property corresponding to the text-decoration property, containing zero or more <see cref="C1TextDecoration"/> objects.
        /// Inherited by child elements.
        /// </summary>
        public static readonly StyleProperty TextDecorationsProperty = new StyleProperty(inherited: true);
        /// <summary>
        /// A styling property corresponding to the color property, containing a brush used to draw foreground content and text.
        /// Inherited by child elements.
        /// </summary>
        public static readonly StyleProperty ForegroundProperty = new StyleProperty(new SolidColorBrush(Colors.Black), true);
        /// <summary>
        /// A styling property corresponding to the background-color property, containing a brush used to draw the background of elements.
        /// </summary>
        public static readonly StyleProperty BackgroundProperty = new StyleProperty();
        /// <summary>
        /// A styling property corresponding to the border-color property, containing a brush used to draw borders around elements.
        /// </summary>
        public static readonly StyleProperty BorderBrushProperty = new StyleProperty(new SolidColorBrush(Colors.Black));
        /// <summary>
        /// A styling property corresponding to the margin property, containing the margin of the element.
        /// </summary>
        public static readonly StyleProperty MarginProperty = new StyleProperty(new Thickness());
        /// <summary>
        /// A styling property corresponding to the padding property, containing the padding of the element.
        /// </summary>
		public static readonly StyleProperty PaddingProperty = new StyleProperty(new Thickness());
        /// <summary>
        /// A styling property corresponding to the border-width property, containing the border thickness of the element.
        /// </summary>
		public static readonly StyleProperty BorderThicknessProperty = new StyleProperty(new Thickness());
        /// <summary>
        /// A styling property corresponding to the border-radius property, containing the corner radius of the element border.
        /// </summary>
		public static readonly StyleProperty CornerRadiusProperty = new StyleProperty(new CornerRadius());
        /// <summary>
        /// A styling property corresponding to the cursor property, containing the cursor to display when the mouse hovers over the element.
        /// Inherited by child elements.
        /// </summary>
		public static readonly StyleProperty CursorProperty = new StyleProperty(null, true);
        /// <summary>
        /// A styling property corresponding to the tooltip property, containing the tooltip to display when the mouse hovers over the element.
        /// Inherited by child elements.
        /// </summary>
		public static readonly StyleProperty ToolTipProperty = new StyleProperty(null, true);
        /// <summary>
        /// A styling property corresponding to the vertical-align property, containing the vertical alignment of the element, used primarily for <see cref="C1Span"/> elements.
        /// </summary>
		public static readonly StyleProperty VerticalAlignmentProperty = new StyleProperty(C1VerticalAlignment.Baseline);
        /// <summary>
        /// A styling property corresponding to the line-height property, containing the logical height of a single line of text.
        /// </summary>
        public static readonly StyleProperty LineHeightProperty = new StyleProperty(1.45);

        // C1
        /// <summary>
        /// A styling property marker indicating whether the element or its descendants are editable.
        /// </summary>
        public static readonly StyleProperty IsEditableProperty = new StyleProperty(true, true);
        /// <summary>
        /// A styling property corresponding to the display property (or style), containing the visibility or collapsed state of the element(s).
        /// </summary>
		public static readonly StyleProperty VisibilityProperty = new StyleProperty(C1Visibility.Visible);
        /// <summary>
        /// A styling property corresponding to the text-shadow property, containing a text shadow to apply to the element.
        /// Inherited by child elements.
        /// </summary>
        public static readonly StyleProperty TextEffectProperty = new StyleProperty(inherited: true);
        /// <summary>
        /// A styling property corresponding to the width property, containing the width of the element box.
        /// </summary>
        public static readonly StyleProperty WidthProperty = new StyleProperty(C1Length.Auto);
        /// <summary>
        /// A styling property corresponding to the height property, containing the height of the element box.
        /// </summary>
        public static readonly StyleProperty HeightProperty = new StyleProperty(C1Length.Auto);
        /// <summary>
        /// A styling property corresponding to the max-width property, containing the maximum width the element box can have.
        /// </summary>
		public static readonly StyleProperty MaxWidthProperty = new StyleProperty(C1Length.Auto);
        /// <summary>
        /// A styling property corresponding to the max-height property, containing the maximum height the element box can have.
        /// </summary>
		public static readonly StyleProperty MaxHeightProperty = new StyleProperty(C1Length.Auto);
        /// <summary>
        /// A styling property corresponding to the min-width property, containing the minimum width the element box can have.
        /// </summary>
		public static readonly StyleProperty MinWidthProperty = new StyleProperty(C1Length.Auto);
        /// <summary>
        /// A styling property corresponding to the min-height property, containing the minimum height the element box can have.
        /// </summary>
		public static readonly StyleProperty MinHeightProperty = new StyleProperty(C1Length.Auto);

        #endregion
    }
}
