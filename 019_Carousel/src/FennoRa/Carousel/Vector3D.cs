namespace FennoRa.Carousel
{
    /// <summary>
    /// WPF Point3D and Vector3D types are not defined in Silverlight.
    /// So we need to implement it.
    /// </summary>
    internal struct Vector3D
    {
        /// <summary>
        /// Plain mutable value type; copies are independent, so setting X on a copy does not change
        /// the original.
        /// </summary>
        private double _x;
        private double _y;
        private double _z;

        public Vector3D(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        public double X
        {
            get
            {
                return _x;
            }

            set
            {
                _x = value;
            }
        }

        public double Y
        {
            get
            {
                return _y;
            }

            set
            {
                _y = value;
            }
        }

        public double Z
        {
            get
            {
                return _z;
            }

            set
            {
                _z = value;
            }
        }
    }
}
