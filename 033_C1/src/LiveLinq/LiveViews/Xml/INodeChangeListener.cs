/*
 * Receives a NodeChange reported for a source row of type T.
 */
namespace C1.LiveLinq.LiveViews.Xml
{
	internal interface INodeChangeListener<T>
	{
		void OnSourceNodeChanged(ViewRow<T> sourceRow, NodeChange change);
	}
}
