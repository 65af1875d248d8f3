/*
 * Result row exposing a ViewRow through its Source property.
 */
using System.Linq.Expressions;

namespace C1.LiveLinq.LiveViews.SelectMany
{
	internal interface IExpansionResultRow
	{
		ViewRow Source
		{ get; }
	}
}
