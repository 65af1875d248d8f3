using System.Diagnostics;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
	public abstract class Tag
	{
		public C1TextElement Element { get; private set; }

		protected Tag(C1TextElement element)
		{
			Element = element;
		}
	}

	[DebuggerDisplay("StartTag {Element}")]
	public class StartTag : Tag
	{
		public StartTag(C1TextElement element) : base(element) { }

		public override bool Equals(object obj)
		{
			var tag = obj as StartTag;
			// Tags are equal by element identity, so two tags made separately for one element
			// compare equal.
			return tag != null && tag.Element == Element;
		}

		public override int GetHashCode()
		{
			// Setting the top bit keeps a start tag's hash from matching the end tag of the same
			// element, which uses the plain hash.
			return Element.GetHashCode() | unchecked((int) 0x80000000);
		}
	}

	[DebuggerDisplay("EndTag {Element}")]
	public class EndTag : Tag
	{
		public EndTag(C1TextElement element) : base(element) { }

		public override bool Equals(object obj)
		{
			var tag = obj as EndTag;
			return tag != null && tag.Element == Element;
		}

		public override int GetHashCode()
		{
			return Element.GetHashCode();
		}
	}
}
