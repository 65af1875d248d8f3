using System.Collections.ObjectModel;

namespace FennoRa.Theming.Primitives
{
	/// <summary>
	/// A list of nodes.
	/// </summary>
	public class NodeList<T> : Collection<Node<T>>
	{
		public NodeList() : base() { }

		public NodeList(int initialSize)
		{
			// Add the specified number of items to the collection: 
			for (int i = 0; i < initialSize; i++)
				Items.Add(null);
		}

		/// <summary>
		/// Throws if the list holds a null slot, such as one added by the sized constructor.
		/// </summary>
		public Node<T> FindByValue(T value)
		{
			// search the list for the value
			foreach (Node<T> node in Items)
				if (node.Value.Equals(value))
					return node;

			// if we reached here, we didn't find a matching node
			return null;
		}
	}
}
