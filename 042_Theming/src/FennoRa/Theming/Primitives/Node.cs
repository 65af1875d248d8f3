/*
 * Defines generic graph nodes: a base node holds a value and a neighbor list, and a graph node
 * creates its neighbor and cost lists on first access. AddInOrder enqueues each node after its
 * neighbors, depth first, and Paint walks the neighbors with three-color marking to detect cycles.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FennoRa.Theming.Primitives
{
	public class Node<T>
	{
		private T data;
		private NodeList<T> neighbors;

		public Node()
		{
		}

		public Node(T data)
			: this(data, null)
		{
		}

		public Node(T data, NodeList<T> neighbors)
		{
			this.data = data;
			this.neighbors = neighbors;
		}

		public T Value
		{
			get
			{
				return this.data;
			}

			set
			{
				this.data = value;
			}
		}

		protected NodeList<T> Neighbors
		{
			get
			{
				return this.neighbors;
			}

			set
			{
				this.neighbors = value;
			}
		}
	}

	public class GraphNode<T> : Node<T>
	{
		List<int> costs;

		public GraphNode()
		{
		}

		public GraphNode(T value)
			: base(value)
		{
		}

		public GraphNode(T value, NodeList<T> neighbors)
			: base(value, neighbors)
		{
		}

		public new NodeList<T> Neighbors
		{
			get
			{
				if (base.Neighbors == null)
					base.Neighbors = new NodeList<T>();
				return base.Neighbors;
			}
		}

		public List<int> Costs
		{
			get
			{
				if (costs == null)
					costs = new List<int>();
				return costs;
			}
		}

		/// <summary>
		/// Neighbors are enqueued before this node, so each node follows what it points to; calling
		/// this for a node already in the queue throws.
		/// </summary>
		public void AddInOrder(Queue<GraphNode<T>> queue)
		{
			if (queue.Contains(this))
				throw new InvalidOperationException();

			foreach (GraphNode<T> n in Neighbors)
			{
				if (!queue.Contains(n))
					n.AddInOrder(queue);
			}
			if (!queue.Contains(this))
				queue.Enqueue(this);
		}
#region circularity / painting
		enum Color { White, Gray, Black }

		Color _color;
		internal void Paint()
		{
			switch (_color)
			{
				// Gray marks a node still on the current path, so reaching it again means a cycle;
				// colors are never reset.
				case Color.Gray:
					throw new Exception("Cycle detected");
				case Color.Black:
					break;
				case Color.White:
					_color = Color.Gray;
					foreach (GraphNode<T> item in this.Neighbors)
						item.Paint();
					_color = Color.Black;
					break;
			}
		}
		public bool IsPainted
		{
			get { return _color == Color.Black; }
		}
#endregion circularity/painting
	}

}
