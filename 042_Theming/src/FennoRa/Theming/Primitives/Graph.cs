using System.Collections.Generic;

namespace FennoRa.Theming.Primitives
{
	/// <summary>
	/// A directed graph of values: an edge from a node to a neighbor means the node needs the
	/// neighbor (a resource that refers to another).
	/// </summary>
	internal class Graph<T>
	{
		private readonly NodeList<T> _nodes = new NodeList<T>();

		public NodeList<T> Nodes
		{
			get { return _nodes; }
		}

		public void AddNode(GraphNode<T> node)
		{
			_nodes.Add(node);
		}

		public virtual void AddNode(T value)
		{
			AddNode(new GraphNode<T>(value));
		}

		/// <summary>
		/// Makes the node of the second value a neighbor of the node of the first; both must be
		/// in the graph.
		/// </summary>
		public void AddDirectedEdge(T from, T to)
		{
			var fromNode = (GraphNode<T>)_nodes.FindByValue(from);
			fromNode.Neighbors.Add(_nodes.FindByValue(to));
		}

		/// <summary>
		/// Removes the node of the value and every edge that leads to it.
		/// </summary>
		public bool Remove(T value)
		{
			var node = _nodes.FindByValue(value);
			if (node == null)
				return false;
			_nodes.Remove(node);
			foreach (GraphNode<T> other in _nodes)
			{
				while (other.Neighbors.Remove(node))
				{
				}
			}
			return true;
		}

		/// <summary>
		/// Orders the nodes so that each comes after the nodes it points to; throws when the edges
		/// form a cycle.
		/// </summary>
		public IEnumerable<GraphNode<T>> Sort()
		{
			var queue = new Queue<GraphNode<T>>();
			foreach (GraphNode<T> node in _nodes)
			{
				node.Paint();
				if (!queue.Contains(node))
					node.AddInOrder(queue);
			}
			return queue;
		}
	}
}
