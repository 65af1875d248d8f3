using System.Windows.Data;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Behavior of a quantity of items which overflow given target width.
    /// Is used to render element by fixed size or by proportion or by mixed way.
    /// </summary>
    public enum SizingType
    {
        /// <summary>
        /// Sets all target elements have fixed width with possibility to extend.
        /// </summary>
        Fixed,

        /// <summary>
        /// Sets all target elements have sizes in proportion depended on number of items (e.g. resources in scheduler).
        /// </summary>
        Proportional,

        /// <summary>
        /// Sets one extended element, other ones have desired or proportional sizes depending on item weight value.
        /// </summary>
        ExtendedSingle
    }

    /// <summary>
    /// Enumeration used to operate with the selection of child elements within a parent
    /// scope (such as intervals within container).
    /// </summary>
    public enum SelectionCommand
    {
        /// <summary>
        /// Makes given elements selected, keeping selection of other elements.
        /// </summary>
        Select,
        /// <summary>
        /// Makes given elements unselected, keeping selection of other elements.
        /// </summary>
        Unselect,
        /// <summary>
        /// <para>If given elements already selected, makes them unselected,
        /// otherwise makes them selected, keeping selection of other elements.</para>
        /// </summary>
        Toggle,
        /// <summary>
        /// <para>Same as Select command, but keeps already selected elements
        /// before the last element, which was already selected.</para>
        /// </summary>
        Extend,
    }

    /// <summary>
    /// Specifies which kinds of appointments are shown.
    /// </summary>
    public enum AppointmentFilterEnum
    {
        /// <summary>
        /// All appointments are shown.
        /// </summary>
        All,
        /// <summary>
        /// Only events are shown.
        /// </summary>
        Event,
        /// <summary>
        /// Only appointments which are not events are shown.
        /// </summary>
        Appointment
    }

    /// <summary>
    /// Specifies the action performed on a cover pane chunk.
    /// </summary>
    internal enum CoverPaneChunkActionEnum
    {
        /// <summary>
        /// None is the zero value, so an uninitialized field of this type means None.
        /// </summary>
        None,
        ResizeBeginning,
        ResizeEnding,
        Move
    }

    /// <summary>
    /// Specifies the status of the item container generation.
    /// </summary>
    internal enum GeneratorStatus
    {
        /// <summary>
        /// NotStarted is the zero value and the default for an uninitialized field.
        /// </summary>
        NotStarted,
        GeneratingContainers,
        ContainersGenerated,
        Error
    }

    /// <summary>
    /// Selects the group style for the given group and level.
    /// </summary>
    public delegate GroupStyle GroupStyleSelector(CollectionViewGroup group, int level);
}
