/*
 * Ties one data object to the framework elements it covers and splits those elements into chunks
 * that draw it. AddCoveredElements keeps only the elements the pane accepts. It reuses the pane's
 * shared CoveredElement for each one, so lane usage is visible to every CoverElement covering the
 * same element. BuildChunks walks the covered elements in order and starts a new chunk whenever
 * the orientation changes, then sizes and initializes each chunk. AssignLanes reserves one lane
 * that is free on all covered elements and gives it to every chunk, so it depends on the lane
 * state left by BuildChunks and AdjustLanes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Represents the CoverElementsPane element. Keeps the CoverElementsPane data.
	/// </summary>
	public class CoverElement : DependencyObject
	{
		private readonly object _dataObject;
		private readonly CoverElementChunkCollection _chunks;
		private readonly CoveredElementsCollection _coveredElements;

		/// <summary>
		/// Initializes a new instance of CoverElement class.
		/// </summary>
		/// <param name="dataObject">
		/// Data object for that will be created a CoverElement.
		/// </param>
		public CoverElement(object dataObject)
		{
			// The data object is this element's key in CoverElementCollection and is passed to
			// each chunk's UI.
			if (dataObject == null)
				throw new ArgumentNullException("dataObject");

			_dataObject = dataObject;
			_chunks = new CoverElementChunkCollection(this);
			_coveredElements = new CoveredElementsCollection();
		}

		/// <summary>
		/// Gets a data object.
		/// </summary>
		public object DataObject
		{
			get { return _dataObject; }
		}

		/// <summary>
		/// Gets a collection of the UI chunks of the tunnel element.
		/// </summary>
		public CoverElementChunkCollection Chunks
		{
			get { return _chunks; }
		}

		/// <summary>
		/// Gets a collection of a covered elements.
		/// </summary>
		public CoveredElementsCollection CoveredElements
		{
			get { return _coveredElements; }
		}

		/// <summary>
		/// Adds covered elements.
		/// </summary>
		/// <param name="pane">The pane.</param>
		/// <param name="coveredElements">Covered elements.</param>
		internal void AddCoveredElements(ICoverElementsPane pane, System.Collections.Generic.IList<FrameworkElement> coveredElements)
		{
			if (coveredElements != null)
			{
				int totalLines = coveredElements.Count;
				for (int i = 0; i < totalLines; i++)
				{
					FrameworkElement item = coveredElements[i];
					if (pane.IsPaneElement(item))
					{
						CoveredElementsCollection paneCoveredElements = pane.CoveredElements;
						// The pane creates an element's CoveredElement on first sight; later cover
						// elements add that same instance, sharing its lane bookkeeping.
						if (!paneCoveredElements.Contains(item))
						{
							paneCoveredElements.Add(new CoveredElement(item));
						}
						this.CoveredElements.Add(paneCoveredElements[item]);
					}
				}
			}
		}

		/// <summary>
		/// Builds UI chunks of the tunnel element.
		/// </summary>
		/// <param name="pane">The CoverElementsPane.</param>
		internal void BuildChunks(CoverElementsPane pane)
		{
			// Rebuilt from scratch; clearing detaches the old chunks from this owner.
			this.Chunks.Clear();

			CoverElementChunk tunnelElementChunk = null;
			FrameworkElement elementPrevious = null;
			Vector vectorPrevious = new Vector();
			Orientation? orientationPrevious = null;
			int count = this.CoveredElements.Count;
			for (int i = 0; i < count; i++)
			{
				if (tunnelElementChunk == null)
				{
					tunnelElementChunk = new CoverElementChunk();
					this.Chunks.Add(tunnelElementChunk);
				}
				FrameworkElement element = CoveredElements[i].Owner;
				Point start = pane.GetStartRefPoint(element);
				Vector vectorCurrent = new Vector(start.X, start.Y);

				bool fBreakLine = false;
				Orientation? orientationCurrent;

				// o1 is the orientation the element declares and o2 the orientation the chunk
				// continues. A declared orientation that differs from a known previous one breaks
				// the chunk. Otherwise the chunk breaks when the step from the previous start
				// point has no orientation or disagrees with o2. For example, a Horizontal chunk
				// breaks at an element declaring Vertical.
				if (elementPrevious != null)
				{
					Vector deltaVector = Vector.Subtract(vectorCurrent, vectorPrevious);
					Orientation? o1 = CoverElementsPane.GetOrientation(element);
					Orientation? o2 = null;
					if (orientationPrevious == o1)
					{
						fBreakLine = false;
						o2 = orientationPrevious;
					}
					else
					{
						if (orientationPrevious == null)
						{
							o2 = o1;
							fBreakLine = false;
						}
						else
						{
							fBreakLine = o1 != null;
							o2 = orientationPrevious;
						}
					}

					orientationCurrent = pane.GetVectorOrientation(deltaVector);

					if (!fBreakLine)
					{
						fBreakLine = !orientationCurrent.HasValue || orientationCurrent != o2 && o2 != null;
					}
				}
				else
				{
					orientationCurrent = CoverElementsPane.GetOrientation(element);
				}

				if (!fBreakLine)
				{
					tunnelElementChunk.CoveredElements.Add(CoveredElements[element]);
					// Each element placed in a chunk gains one more lane entry.
					CoveredElements[element].AddLane();
					elementPrevious = element;
					vectorPrevious = vectorCurrent;
					orientationPrevious = orientationCurrent;
					tunnelElementChunk.Orientation = orientationCurrent;
				}

				// Bounds span from the first element's start reference point to the last element's
				// end point. A chunk is never empty here, because a chunk's first element is
				// always accepted.
				if (fBreakLine || i == count - 1)
				{
					Point start1 = pane.GetStartRefPoint(tunnelElementChunk.CoveredElements[0].Owner);
					Point end = pane.GetEndRefPoint(tunnelElementChunk.CoveredElements[tunnelElementChunk.CoveredElements.Count - 1].Owner);
					tunnelElementChunk.TunnelBoundRect = new Rect(start1, end);

					tunnelElementChunk.InitUIandData(this.DataObject, pane);

					if (fBreakLine)
					{
						tunnelElementChunk = null;
						elementPrevious = null;
						// Stepping back makes the loop revisit the element that caused the break.
						// With elementPrevious null, it opens the next chunk.
						i--;
					}
				}
			}
		}

		/// <summary>
		/// Adjusts the lanes of the tunnel element UI chunks. 
		/// </summary>
		internal void AdjustLanes()
		{
			// TotalLanes is the largest lane count among the covered elements, or -1 if there are
			// none. With counts 2 and 4, AddLane(3) pads each element to lanes 0 through 3.
			var totalLanes = this.CoveredElements.TotalLanes;
			if (totalLanes > 0)
			{
				int elementsTotal = CoveredElements.Count;
				totalLanes--;
				for (int i = 0; i < elementsTotal; i++)
				{
					CoveredElements[i].AddLane(totalLanes);
				}
			}
		}

		internal void AssignLanes()
		{
			// GetFreeLane returns the lowest lane free on all covered elements, or appends a new
			// one, and marks it busy on each of them.
			int lane = this.CoveredElements.GetFreeLane();
			int chunkCount = Chunks.Count;
			for (int i = 0; i < chunkCount; i++)
			{
				Chunks[i].Lane = lane;
			}
		}
	}
}
