using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Represents a chunk of the CoverElementsPane UI element on the lane. The CoverElementsPane uses chunks to cover UI elements and to display the 
	/// CoverElement in the UI.
	/// </summary>
	public class CoverElementChunk : ContentControl
	{
		private readonly CoveredElementsCollection _coveredElements;
		private CoverElement _owner;
		private Rect _tunnelBoundRect = Rect.Empty;
		private Rect _drawRect = Rect.Empty;
		private int _lane = -1;
		private Orientation? _orientation;

		/// <summary>
		/// A single static cursor is shared by every chunk.
		/// </summary>
		private static Cursor dragCursor = Cursors.Hand;

		/// <summary>
		/// Widths in pixels: the left strip used for moving and the edge strip used for resizing.
		/// </summary>
		private const double _moveAreaWidth = 8;
		private const double _resizeAreaWidth = 7;

		/// <summary>
		/// Initializes a new instance of CoverElementChunk.
		/// </summary>
		public CoverElementChunk()
		{
			_coveredElements = new CoveredElementsCollection();
			HorizontalContentAlignment = HorizontalAlignment.Stretch;
			VerticalContentAlignment = VerticalAlignment.Stretch;
		}

		/// <summary>
		/// Gets an owner of the chunk.
		/// </summary>
		public CoverElement Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets a collection of covered elements.
		/// </summary>
		public CoveredElementsCollection CoveredElements
		{
			get { return _coveredElements; }
		}

		/// <summary>
		/// Gets a value that indicates whether the chunk is the first chunk in the element's chunk collection.
		/// </summary>
		public bool IsFirst
		{
			// The first and last checks drive which ends show resize cursors; a chunk without an
			// owner is neither.
			get { return Owner != null && Owner.Chunks.IndexOf(this) == 0; }
		}

		/// <summary>
		/// Gets a value that indicates whether the chunk is the last chunk in the element's chunk collection.
		/// </summary>
		public bool IsLast
		{
			get { return Owner != null && Owner.Chunks.IndexOf(this) == Owner.Chunks.Count - 1; }
		}

		internal Orientation? Orientation
		{
			get { return _orientation; }
			set { _orientation = value; }
		}

		internal Rect TunnelBoundRect
		{
			get { return _tunnelBoundRect; }
			set { _tunnelBoundRect = value; }
		}

		internal Rect DrawRect
		{
			get { return _drawRect; }
			set { _drawRect = value; }
		}

		internal int Lane
		{
			get { return _lane; }
			set { _lane = value; }
		}

		internal void SetOwner(CoverElement owner)
		{
			_owner = owner;
		}

		internal CoverPaneChunkActionEnum GetMouseAction(Point position, out Cursor cursor)
		{
			cursor = null;
			// A chunk with no orientation gives None and no cursor.
			if (Orientation != null)
			{
				if (IsFirst)
				{
					// In vertical chunks the left strip moves, and only outside it does the top
					// edge resize.
					if (Orientation.Value == System.Windows.Controls.Orientation.Vertical)
					{
						if (position.X <= _moveAreaWidth)
							cursor = dragCursor;
						else
							if (position.Y <= _resizeAreaWidth)
							{
								cursor = Cursors.SizeNS;
								return CoverPaneChunkActionEnum.ResizeBeginning;
							}
					}
					else
					{
						// In horizontal chunks the left 7 pixels resize and the next 8, up to 15,
						// move.
						if (position.X <= _resizeAreaWidth)
						{
							cursor = Cursors.SizeWE;
							return CoverPaneChunkActionEnum.ResizeBeginning;
						}
						else
							if (position.X <= _moveAreaWidth + _resizeAreaWidth)
						{
							cursor = dragCursor;
						}
					}
				}

				if (IsLast)
				{
					if (Orientation.Value == System.Windows.Controls.Orientation.Vertical)
					{
						if (position.X <= _moveAreaWidth)
							cursor = dragCursor;
						else
							if (position.Y >= ActualHeight - _resizeAreaWidth)
							{
								cursor = Cursors.SizeNS;
								return CoverPaneChunkActionEnum.ResizeEnding;
							}
					}
					else
					{
						// The right 7 pixels resize the end; a middle or last chunk still moves
						// from its left strip.
						if (position.X >= ActualWidth - _resizeAreaWidth)
						{
							cursor = Cursors.SizeWE;
							return CoverPaneChunkActionEnum.ResizeEnding;
						}
						else
							if (position.X <= _moveAreaWidth)
						{
							cursor = dragCursor;
						}
					}
				}
				if (position.X <= _moveAreaWidth)
				{
					cursor = dragCursor;
				}
				// Any spot not on a resize edge gives Move, even where no cursor is set.
				return CoverPaneChunkActionEnum.Move;
			}
			return CoverPaneChunkActionEnum.None;
		}

		internal void InitUIandData(object dataObject, CoverElementsPane pane)
		{
			ICoverPaneHost host = pane.Host;
			if (host != null)
			{
				// The chunk's data context comes from the host, built from the data object and the
				// cells it covers.
				this.DataContext = host.GetChunkDataContext(pane, dataObject, CoveredElements.Elements);
				this.Content = this.DataContext;

			    DataTemplate template;
                AppointmentsCoverPane ptemplate = pane as AppointmentsCoverPane;
			    if (
			        ((ptemplate != null)) && 
                    ((ptemplate.IntervalAppointmentTemplate != null)))
			    {
			        template = ptemplate.IntervalAppointmentTemplate;
			    }
			    else
			    {
			        template = host.GetChunkDataTemplate(this);
			    }
                // A null template leaves the current ContentTemplate in place.
                if (template != null)
                    this.ContentTemplate = template;
            }
		}
	}
}
