// Stand-in for the browser plug-in's TextBlock.FontSource (the font files in which the text
// block's FontFamily is looked up), which WPF's TextBlock lacks: kept beside the text block,
// read as textBlock.FontSource() and set as textBlock.SetFontSource(source).
using System.Runtime.CompilerServices;
using System.Windows.Documents;

namespace System.Windows.Controls
{
	public static class TextBlockFontSourceExtensions
	{
		private static readonly ConditionalWeakTable<TextBlock, FontSource> Sources = new ConditionalWeakTable<TextBlock, FontSource>();

		public static FontSource FontSource(this TextBlock textBlock)
		{
			FontSource source;
			return Sources.TryGetValue(textBlock, out source) ? source : null;
		}

		public static void SetFontSource(this TextBlock textBlock, FontSource source)
		{
			Sources.Remove(textBlock);
			if (source != null)
				Sources.Add(textBlock, source);
		}
	}
}
