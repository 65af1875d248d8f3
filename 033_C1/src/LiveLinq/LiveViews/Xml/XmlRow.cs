/*
 * Pairs one source row with one selected XML node; GetUpdateTarget returns the row itself, so it
 * acts as its own update target.
 */
using System.Xml;
using System.Xml.Linq;

namespace C1.LiveLinq.LiveViews.Xml
{
	internal class XmlRow<TSource, TResult> : UnaryRow<TSource, TResult>
		where TSource : XContainer
		where TResult : XObject
	{
		internal XmlRow(ViewRow<TSource> source, TResult result, XmlView<TSource, TResult> owner) 
			: base(source, result, owner)
		{
		}

		internal override ViewRow GetUpdateTarget()
		{
			return this;
		}
	}
}
