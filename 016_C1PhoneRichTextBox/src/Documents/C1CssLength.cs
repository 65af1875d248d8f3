using System.Globalization;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
	internal class C1CssLength
	{
		public double Value { get; private set; }
		public C1CssUnit Unit { get; private set; }

		public C1CssLength(double value, C1CssUnit unit)
		{
			this.Value = value;
			this.Unit = unit;
		}

		public override bool Equals(object obj)
		{
            var length = obj as C1CssLength;
            return length != null && length.Value == Value && length.Unit == Unit;
		}

		/// <summary>
		/// Hashes the value only; equal lengths have equal values, so this stays consistent with
		/// Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

        public override string ToString()
        {
			// Uses the invariant culture so the decimal point is always '.'; Percent prints as
			// "%", other units as their lower-case name, e.g. 12.5 and Px give "12.5px".
			return Value.ToString(CultureInfo.InvariantCulture) + (Unit == C1CssUnit.Percent ? "%" : Unit.ToString().ToLowerInvariant());
        }
	}
}
