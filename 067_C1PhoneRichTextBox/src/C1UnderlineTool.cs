using System.Linq;
using C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents a toggle button used for changing underlining format within <see cref="C1RichTextBox"/>.
    /// </summary>
    public class C1UnderlineTool : C1ApplicationBarToggleButton<C1TextDecorationCollection>
    {
        /// <summary>
        /// Creates a new instance of <see cref="C1UnderlineTool"/>.
        /// </summary>
        public C1UnderlineTool()
        {
            this.CheckedText = "clear underline";
            this.UncheckedText = "underline";
            // Start on the unchecked label; Update replaces it once a rich text box is attached.
            this.Text = this.UncheckedText;
        }

        /// <summary>
        /// Sets the value of the corresponding format property of <param name="range"/> 
        /// to a specified value.
        /// </summary>
        /// <param name="range">A <see cref="C1TextRange"/> that will have its format property set.</param>
        /// <param name="value">The value to set the corresponding format property in <param name="range"/>.</param>
        protected override void SetValue(C1TextRange range, C1TextDecorationCollection value)
        {
            // A new collection is built and assigned, so the range's existing collection is never
            // modified in place.
            var textDecorations = new C1TextDecorationCollection();
            // Null is the unchecked value: copy the range's decorations and take out only the
            // underline, keeping any others.
            if (value == null)
            {
                foreach (var td in range.TextDecorations)
                {
                    textDecorations.Add(td);
                }
                textDecorations.Remove(C1TextDecorations.Underline[0]);
                if (textDecorations.Count == 0)
                {
                    // When nothing but the underline was present, store null instead of an empty
                    // collection, which GetValue and Update treat as not underlined.
                    textDecorations = null;
                }
            }
            else if (range.TextDecorations == null)
            {
                // Only the first decoration of the checked value is added.
                textDecorations.Add(value[0]);
            }
            else if (!range.TextDecorations.Contains(value[0]))
            {
                // Keep the existing decorations and append the underline after them.
                foreach (var td in range.TextDecorations)
                {
                    textDecorations.Add(td);
                }
                textDecorations.Add(value[0]);
            }
            else
            {
                // Already underlined: keep the range's decorations as they are.
                return;
            }
            range.TextDecorations = textDecorations;
        }

        /// <summary>
        /// Gets the value of the corresponding format property of <param name="range"/>.
        /// </summary>
        /// <param name="range">A <see cref="C1TextRange"/> which format property is needed to be retrieved.</param>
        /// <returns>The value of the corresponding format property.</returns>
        protected override C1TextDecorationCollection GetValue(C1TextRange range)
        {
            return range.TextDecorations;
        }

        /// <summary>
        /// Gets the value of corresponding format property that should be set when the toggle button is pressed
        /// and its checked state is changed to checked.
        /// </summary>
        protected override C1TextDecorationCollection CheckedValue
        {
            get { return C1TextDecorations.Underline; }
        }

        /// <summary>
        /// Gets the value of corresponding format property that should be set when the toggle button is pressed
        /// and its checked state is changed to unchecked.
        /// </summary>
        protected override C1TextDecorationCollection UnCheckedValue
        {
            get { return null; }
        }

        /// <summary>
        /// Update the state of whether the bound toggle button's IsChecked property is true or not.
        /// Derived classes can override this method to set a different logic to judge.
        /// </summary>
        public override void Update()
        {
            if (RichTextBox != null)
            {
                // Decorations are compared by membership, not by collection equality, since the
                // range holds its own collection that may also carry other decorations. Null on
                // any range means unchecked.
                IsChecked = RichTextBox.EditRanges.All(r => 
                    (GetValue(r) != null) && 
                    (GetValue(r).ToList().Contains(CheckedValue[0])));
            }
        }
    }
}
