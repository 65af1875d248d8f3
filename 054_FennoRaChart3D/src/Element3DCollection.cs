/*
 * Combines child elements into one renderable element: Render asks each child, in Children order,
 * to project itself against the same view and appends all their projections to one flat list.
 */
using System.Collections.Generic;

namespace FennoRa.Chart3D
{
    internal class Element3DCollection : IElement3D
    {
        internal List<IElement3D> Children { get { return _children; } }

        private List<IElement3D> _children = new List<IElement3D>();

        #region IElement3D Members

        /// <summary>
        /// With no children the result is an empty list, never null, and each child's projections
        /// stay together in child order.
        /// </summary>
        IList<Element3DProjection> IElement3D.Render(IView3D view)
        {
            List<Element3DProjection> elements = new List<Element3DProjection>();
            foreach (IElement3D child in Children)
            {
                var childelements = child.Render(view);
                foreach (var item in childelements)
                {
                    elements.Add(item);
                }  
            }

            return elements;
        }
        #endregion
    }
}
