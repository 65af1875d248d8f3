/*
 * Graph of resource items with a key index, so the merge code can test, fetch and replace nodes by
 * resource key.
 */
using System.Collections.Generic;

namespace FennoRa.Theming.Primitives
{
	internal class ResourcesGraph : Graph<ResourceItem>
	{
		private Dictionary<object, GraphNode<ResourceItem>> _cache = new Dictionary<object, GraphNode<ResourceItem>>();

		public bool ContainsKey(object key)
		{
			return _cache.ContainsKey(key);
		}

        /// <summary>
        /// Replaces the item held by an existing node and keeps its edges; throws if the key is
        /// absent.
        /// </summary>
        internal void UpdateNode(ResourceItem res)
        {
            var node = _cache[res.Key];
            node.Value = res;
        }

		public override void AddNode(ResourceItem res)
		{
			var node = new GraphNode<ResourceItem>(res);
			AddNode(node);
			// Dictionary.Add throws on a duplicate key, so callers check ContainsKey first.
			_cache.Add(res.Key, node);
		}

        public ResourceItem FindByKey(object key)
        {
            var node = _cache[key];
            return node.Value;
        }
	}
}
