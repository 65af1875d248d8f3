using System.ComponentModel;
using System.Windows;

#if FENNORA
namespace FennoRa.FlexGrid
#else
namespace C1.Phone.FlexGrid
#endif
{
    /// <summary>
    /// Provides information about events related to a cell range.
    /// </summary>
	public class CellRangeEventArgs : CancelEventArgs
	{
        CellRange _range;
        GridPanel _panel;

		/// <summary>
		/// Initializes a new instance of the <see cref="CellRangeEventArgs"/> class.
		/// </summary>
		/// <param name="panel"><see cref="GridPanel"/> that contains the cell range.</param>
		/// <param name="rng"><see cref="CellRange"/> that this event refers to.</param>
        public CellRangeEventArgs(GridPanel panel, CellRange rng)
		{
            _panel = panel;
            _range = rng;
		}

        /// <summary>
        /// Gets the <see cref="GridPanel"/> that contains the range.
        /// </summary>
        public GridPanel Panel
        {
            get { return _panel; }
        }

		/// <summary>
		/// Gets the type of cell that the event refers to.
		/// </summary>
		public CellType CellType
		{
			// Requires a non-null panel.
			get { return _panel.CellType; }
		}

        /// <summary>
        /// Gets the cell range that the event refers to.
        /// </summary>
        public CellRange CellRange
        {
            get { return _range; }
        }

        /// <summary>
        /// Gets the index of the row containing the cell that the event refers to.
        /// </summary>
        public int Row
        {
            get { return _range.Row; }
        }

        /// <summary>
        /// Gets the index of the column containing the cell that the event refers to.
        /// </summary>
        public int Column
        {
            get { return _range.Column; }
        }
    }

    /// <summary>
    /// Provides information about events related to the editing of a cell.
    /// </summary>
    /// <remarks>
    /// This class derives from <see cref="CellRangeEventArgs"/> and also includes information about
    /// the editor being used and whether the edits should be canceled or applied.
    /// </remarks>
    public class CellEditEventArgs : CellRangeEventArgs
    {
        FrameworkElement _editor;
        bool _cancelEdits;

		/// <summary>
		/// Initializes a new instance of the <see cref="CellEditEventArgs"/> class.
		/// </summary>
		/// <param name="panel"><see cref="GridPanel"/> that contains the row being edited.</param>
		/// <param name="rng"><see cref="CellRange"/> that the event refers to.</param>
		/// <param name="editor"><see cref="FrameworkElement"/> used to edit the cell.</param>
		/// <param name="cancelEdits">Whether the edits should be discarded.</param>
        public CellEditEventArgs(GridPanel panel, CellRange rng, FrameworkElement editor, bool cancelEdits)
            : base(panel, rng)
		{
            _editor = editor;
            _cancelEdits = cancelEdits;
		}

        /// <summary>
        /// Gets a value indicating whether the edits should be discarded.
        /// </summary>
        public bool CancelEdits
        {
            get { return _cancelEdits; }
        }

        /// <summary>
        /// Get or sets the <see cref="FrameworkElement"/> being used to edit the cell.
        /// </summary>
        public FrameworkElement Editor
        {
            get { return _editor; }
            internal set { _editor = value; }
        }
    }

	/// <summary>
	/// Provides information about events related to customizing aggregate values.
	/// </summary>
	public class CustomAggregateEventArgs : CellRangeEventArgs
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CustomAggregateEventArgs"/> class.
		/// </summary>
		/// <param name="panel"><see cref="GridPanel"/> that contains the cell range.</param>
		/// <param name="rng"><see cref="CellRange"/> that the event refers to.</param>
		public CustomAggregateEventArgs(GridPanel panel, CellRange rng)
			: base(panel, rng)
		{}

		/// <summary>
		/// Gets or sets a custom aggregate calculation result.
		/// </summary>
		public decimal Result { get; set; }
	}
}
