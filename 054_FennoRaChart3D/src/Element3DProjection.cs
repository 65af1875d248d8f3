/*
 * Base type for one projected drawable piece with a depth Z; CompareTo orders pieces by ascending
 * Z, so a sort puts smaller depths first, and subclasses override RenderElement to build the WPF
 * element.
 */
using System;
using System.Windows;

namespace FennoRa.Chart3D
{
    internal class Element3DProjection : IComparable<Element3DProjection>
    {
        private double _z;

        public Element3DProjection(double z)
        {
            _z = z;
        }

        public double Z
        {
            get { return _z; }
            set { _z = value; }
        }

        #region IComparable<Element3DProjection> Members
        /// <summary>
        /// The base returns null; only subclasses draw something.
        /// </summary>
        public virtual UIElement RenderElement() { return null; }

        public int CompareTo(Element3DProjection other)
        {
            if (Z < other.Z) return -1;
            if (Z > other.Z) return 1;
            return 0;
        }
        #endregion
    }
}
