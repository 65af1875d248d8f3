namespace FennoRa.Chart3D
{

    /// <summary>
    /// Determines the type of 3D chart.
    /// </summary>
    public enum Chart3DType
    {
        /// <summary>
        /// Values pair each base type with its Contour variant: even values are without contour
        /// lines, odd values add them.
        /// </summary>
        SurfaceWireframe = 0,
        SurfaceWireframeContour = 1,
        Surface = 2,
        SurfaceContour = 3,
        SurfaceZone = 4,
        SurfaceZoneContour = 5
    }

    /// <summary>
    /// The action triggered
    /// </summary>
    public enum ActionType
    {
        /// <summary>
        /// No action triggered
        /// </summary>
        None = 0,

        /// <summary>
        /// Perform a rotation via mouse (x/y rotation)
        /// </summary>
        LeftMouseDrag = 1,

        /// <summary>
        /// Perform a rotation via mouse (z rotation)
        /// </summary>
        RightMouseDrag = 2
    }

    /// <summary>
    /// Determines the position of the data labels at the axes of a 3D chart.
    /// </summary>
    public enum LegendLabelPosition
    {
        /// <summary>
        /// Far
        /// </summary>
        Far = 0,

        /// <summary>
        /// Near
        /// </summary>
        Near = 1
    }

    /// <summary>
    /// Determines the position of the legend of a 3D chart.
    /// </summary>
    public enum LegendPosition
    {
        /// <summary>
        /// Left
        /// </summary>
        Left = 0,

        /// <summary>
        /// Top
        /// </summary>
        Top = 1,

        /// <summary>
        /// Right
        /// </summary>
        Right = 2,

        /// <summary>
        /// Bottom
        /// </summary>
        Bottom = 3,

        /// <summary>
        /// None
        /// </summary>
        None = 4
    }

    /// <summary>
    /// Determines the orientation of legend.
    /// </summary>
    public enum LegendOrientation
    {
        /// <summary>
        /// Auto
        /// </summary>
        Auto = 0,

        /// <summary>
        /// Horizontal
        /// </summary>
        Horizontal = 1,

        /// <summary>
        /// Vertical
        /// </summary>
        Vertical = 2
    }


    /// <summary>
    /// Determines the contents of a surface plane.
    /// </summary>
    public enum PlaneAppearance
    {
        /// <summary>
        /// No plane is displayed.
        /// </summary>
        None = 0,

        /// <summary>
        /// Only the contour lines are displayed.
        /// </summary>
        Contour = 1,

        /// <summary>
        /// Only the zone surface is displayed.
        /// </summary>
        Zone = 2,

        /// <summary>
        /// Both contour lines and zone surface are displayed.
        /// </summary>
        ZoneContour = 3
    }

    /// <summary>
    /// Orientation of a bounding plane.
    /// </summary>
    internal enum PlaneType
    {
        /// <summary>
        /// Names the two axes that span the plane. The third axis is constant across it: Z for XY,
        /// X for YZ, Y for XZ.
        /// </summary>
        XY = 0,
        YZ = 1,
        XZ = 2
    }

    /// <summary>
    /// Determines whether, and where the 3d chart mesh is to be displayed. (mesh behind surface is displayed only for surface zones)
    /// </summary>
    public enum SurfaceMeshAppearance
    {
        /// <summary>
        /// Do not display mesh
        /// </summary>
        None = 0,

        /// <summary>
        /// Display only in x direction
        /// </summary>
        X = 1,

        /// <summary>
        /// Display only in y direction
        /// </summary>
        Y = 2,

        /// <summary>
        /// Display in both x and y directions.
        /// </summary>
        XY = 3
    }

    /// <summary>
    /// The appearance of ticks
    /// </summary>
    public enum TickAppearance
    {
        /// <summary>
        /// Display ticks only as dot (small cicle)
        /// </summary>
        Dot = 0,

        /// <summary>
        /// Display ticks with lines surrounded by the axes
        /// </summary>
        Line = 1,
    }
}
