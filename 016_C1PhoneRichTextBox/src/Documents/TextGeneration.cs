#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
	internal class TextGeneration
	{
		public C1TextElement Root { get; private set; }

		/// <summary>
		/// Public field, left for the caller to assign after construction.
		/// </summary>
		public TextTransform Transform;

		public TextGeneration(C1TextElement root)
		{
			Root = root;
		}
	}
}
