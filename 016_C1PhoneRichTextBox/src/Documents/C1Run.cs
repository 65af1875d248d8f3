using System;
using System.Diagnostics;
using System.Linq;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
	/// <summary>
	/// A collection of text with the same character formatting. Represents elements of a flow content.
	/// </summary>
	[DebuggerDisplay("C1Run Text=\"{Text}\"")]
	public class C1Run : C1Inline
	{
		/// <summary>
		/// Never null: the Text setter rejects null and every edit replaces the string, so Length
		/// is always safe to read.
		/// </summary>
		private string _text = "";

		/// <summary>
		/// Gets or sets the text associated with this C1Run.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				var oldText = _text;
				// Newlines are normalized before the length is taken, so the reset transform and
				// undo see the stored length rather than the raw input's.
				var newText = TextHelper.NormalizeNewlines(value);
				// The undo and redo lambdas reassign whole strings through the setter, so each
				// undo step is itself recorded as a replace.
				TextChange(TextChangedAction.Replace,
					new C1TextRange(ContentStart, new C1TextPointer(ContentEnd) { InsertBefore = true }),
					new RunResetTransform(this, newText.Length),
					p => ((C1Run)p.Element).Text = oldText,
					p => ((C1Run)p.Element).Text = newText,
					() => _text = newText);
			}
		}

		public override C1TextPointer ContentStart
		{
			get { return new C1TextPointer(this, 0); }
		}

		public override C1TextPointer ContentEnd
		{
			get { return new C1TextPointer(this, _text.Length); }
		}

		public void Insert(int index, string text)
		{
			// Start and end sit at the same index; InsertBefore on the end pointer makes the range
			// collapse to the insertion point.
			TextChange(TextChangedAction.Insert,
				new C1TextRange(new C1TextPointer(this, index), new C1TextPointer(this, index) { InsertBefore = true }),
				new InsertTransform(this, index, text.Length),
				p => p.Element.Remove(index, text.Length),
				p => ((C1Run)p.Element).Insert(index, text),
				() => _text = _text.Insert(index, text));
		}

		/// <summary>
		/// Removes a range of characters from the text of this run.
		/// </summary>
		/// <param name="start">The index of the first character to remove.</param>
		/// <param name="count">The number of characters to remove.</param>
		public override void Remove(int start, int count)
		{
			// A zero count returns before any change is recorded, so an empty removal leaves no
			// undo entry.
			if (count == 0)
				return;

			// The removed characters are captured before the change so undo can reinsert exactly
			// them at the pointer's offset.
			string oldText = _text.Substring(start, count);
			TextChange(TextChangedAction.Remove,
				new C1TextRange(new C1TextPointer(this, start), new C1TextPointer(this, start + count)),
				new RunRemoveTransform(this, start, count),
				p => ((C1Run)p.Element).Insert(p.Offset, oldText),
				p => ((C1Run)p.Element).Remove(p.Offset, count),
				() => _text = _text.Remove(start, count));
		}

		/// <summary>
		/// Divides the element into two elements based on the specified logical position. This method splits elements
		/// content and does not consider the structure of element.
		/// </summary>
		/// <param name="offset">Position in element content corresponding to the position of creation of new element.</param>
		/// <param name="splitEdges">True to split the element at ends, otherwise - false.</param>
		/// <returns>TextPointer content span between parents of the returned element and parent of this instance.</returns>
		public override C1TextPointer Split(int offset, bool splitEdges)
		{
			if (Parent == null)
				throw new InvalidOperationException("Root element cannot be split.");

			// don't perform split if creating empty element
			if (offset >= _text.Length && !splitEdges)
				return new C1TextPointer(Parent, Index + 1);
			if (offset == 0 && !splitEdges)
				return new C1TextPointer(Parent, Index);

			// create second part of the element
			var newRun = (C1Run)CreateNewElement();
			// Text is set on the new run before it is attached to the parent.
			newRun.Text = _text.Substring(offset);
			newRun.Style = new C1TextElementStyle(Style);

			// transform content
			TextChange(TextChangedAction.Insert,
				new C1TextRange(
					new C1TextPointer(this, offset),
					new C1TextPointer(this, offset) { InsertBefore = true }),
				new SplitTransform(this, newRun, Parent, offset, Index),
				p => p.Element.JoinSibling(),
				p => p.Element.Split(offset, splitEdges),
				() =>
				{
					_text = _text.Remove(offset);
					// Collection notifications are suppressed while the child is inserted so the
					// recorded split is the only change reported.
					Parent.PreventCollectionChanged = true;
					Parent.Children.Insert(Index + 1, newRun);
					Parent.PreventCollectionChanged = false;
				});

			// Points just after this run in the parent, where the second half now starts.
			return new C1TextPointer(Parent, Index + 1);
		}

		public override void JoinSibling()
		{
			if (NextSibling == null)
				throw new InvalidOperationException("Invalid join: this element doesn't have a following sibling");
			if (GetType() != NextSibling.GetType())
				throw new InvalidOperationException("Invalid join: next sibling has a different type");

            // The old end offset and a copy of the sibling's style are taken now because the join
            // mutates both.
            var oldEnd = ContentEnd.Offset;
            var oldStyle = new C1TextElementStyle(NextSibling.Style);

			TextChange(TextChangedAction.Remove,
				new C1TextRange(this.ContentEnd, NextSibling.ContentStart),
				new JoinTransform(this, Parent, NextSibling, oldEnd, Index),
				p => 
                {
                    // Undo splits at the old boundary and then restores the second run's original
                    // style: keys it lacked are cleared, missing or changed keys are set back.
                    var joinPoint = p.Element.Split(oldEnd, true);
                    var target = joinPoint.Element.Children[joinPoint.Offset];
                    
                    // clear appended style
                    foreach (var kv in target.Style.ToList())
                    {
                        if (!oldStyle.ContainsKey(kv.Key))
                            target.ClearValue(kv.Key);
                    }

                    // rewrite properties
                    foreach (var kv in oldStyle)
                    {
                        if (!target.Style.ContainsKey(kv.Key) || !Equals(target.Style[kv.Key], kv.Value))
                            target.SetValue(kv.Key, kv.Value);
                    }
                } ,
				p => p.Element.JoinSibling(),
				() =>
				{
					// Text is appended before the sibling is removed, because NextSibling is read
					// here and would change once it is removed.
					_text += ((C1Run)NextSibling).Text;
					Parent.PreventCollectionChanged = true;
					Parent.Children.RemoveAt(Index + 1);
					Parent.PreventCollectionChanged = false;
				});
		}

		/// <summary>
		/// Creates a copy of this run, including its text. The copy is not attached to a text node.
		/// </summary>
		/// <returns>C1TextElement Clone of element.</returns>
		public override C1TextElement Clone()
		{
            var clone = ShallowClone();
            ((C1Run)clone).Text = Text;
		    return clone;
		}

		internal override object GetContent(int index)
		{
            if (index < 0 || index >= _text.Length)
                return null;
            return _text[index];
		}

        internal override object GetContent(int start, int count)
        {
            // Start is clamped into 0..Length and count is trimmed to what remains; a nonpositive
            // result returns null rather than an empty string.
            start = Math.Max(0, Math.Min(start, _text.Length));
            count = Math.Min(count, _text.Length - start);

		    return count <= 0 ? null : _text.Substring(start, count);
        }

        internal override void SetContent(int index, object content)
        {
            // Null content is ignored; anything else is inserted as its string form.
            if (content != null)
                Insert(index, content.ToString());
        }
	}
}
