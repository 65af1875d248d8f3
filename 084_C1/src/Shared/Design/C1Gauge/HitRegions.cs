/*
 * Tracks hit-test regions for gauge elements so that a point can be mapped back to the element
 * drawn there. HitRegionLayers keeps three lists, and SetActiveLayer chooses which list Add fills.
 * ActivateHover and ActivateSelected append the medium and high lists onto the low list, and every
 * lookup searches only the low list, from its end. A region can sit in two lists at once, so it is
 * reference counted, and ClearLayer releases each region once per list.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace C1.Shared.Design.C1Gauge
{
	/// <summary>
	/// Reference counted hit-test region of a gauge element.
	/// </summary>
	internal class HitRegion
	{
		private IGaugeHost m_owner;
		private Region m_region;
		/// <summary>
		/// Starts at one for the list that first receives the region; each extra list holding it
		/// adds one through AddRef.
		/// </summary>
		private int m_refCount = 1;

		internal HitRegion(IGaugeHost owner)
		{
			m_owner = owner;
			m_region = new Region();
			m_region.MakeEmpty();
		}

		internal Region Region
		{
			get { return m_region; }
		}

		internal IGaugeHost Owner
		{
			get { return m_owner; }
		}

		internal void AddRef()
		{
			m_refCount++;
		}

		internal void Release()
		{
			// At zero the region is disposed and nulled, so HitTest, Union and Intersect must not
			// be called after the last Release.
			if ((m_refCount = m_refCount - 1) <= 0)
			{
				m_owner = null;
				m_region.Dispose();
				m_region = null;
			}
		}

		internal bool HitTest(int x, int y, Graphics graphics)
		{
			// The graphics supplies the transform and page settings used to test the point.
			return m_region.IsVisible(x, y, graphics);
		}

		internal void UnionEllipse(DoubleRectangle rect)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddEllipse(rect.ToRectangleF());
			m_region.Union(path);
			path.Dispose();
		}

		internal void Union(Region region)
		{
			m_region.Union(region);
		}

		internal void Intersect(Region region)
		{
			m_region.Intersect(region);
		}
	}

	/// <summary>
	/// Binds a gauge element to its renderer.
	/// </summary>
	internal class ElementBinding
	{
		private IGaugeRenderer m_renderer;
		private IGaugeHost m_element;

		internal ElementBinding(IGaugeRenderer renderer, IGaugeHost element)
		{
			m_renderer = renderer;
			m_element = element;
		}

		internal IGaugeHost Element
		{
			get { return m_element; }
		}

		internal void Detach(GaugeContainer container)
		{
			IGaugeRenderer owner = m_element.GetRenderer();
			// Notifies only while the element is still bound to this same renderer and that
			// renderer belongs to the given container, so an element bound elsewhere is left
			// alone.
			if (object.ReferenceEquals(owner, m_renderer) && object.ReferenceEquals(container, ((IGaugeElement)m_renderer).GetContainer()))
			{
				owner.NotifyDispose(m_element);
			}
		}
	}

	/// <summary>
	/// Keeps the hit-test regions of a gauge container in layers.
	/// </summary>
	internal class HitRegionLayers
	{
		/// <summary>
		/// Null until SetActiveLayer picks a list. Calling Add before that, or after a mode that
		/// matches no layer, throws.
		/// </summary>
		private List<HitRegion> m_current;
		private GaugeContainer m_container;
		private List<HitRegion> m_lowRegions = new List<HitRegion>();
		private List<HitRegion> m_mediumRegions = new List<HitRegion>();
		private List<HitRegion> m_highRegions = new List<HitRegion>();

		internal HitRegionLayers(GaugeContainer container)
		{
			m_container = container;
		}

		internal void Add(HitRegion region)
		{
			m_current.Add(region);
		}

		internal void ActivateHover()
		{
			List<HitRegion> regions = m_mediumRegions;
			for (int i = 0; i < regions.Count; i++)
			{
				HitRegion region = regions[i];
				m_lowRegions.Add(region);
				// The region now also sits in the low list, so its count rises to cover the extra
				// Release that clearing the Low layer will perform.
				region.AddRef();
			}
		}

		internal void ActivateSelected()
		{
			List<HitRegion> regions = m_highRegions;
			for (int i = 0; i < regions.Count; i++)
			{
				HitRegion region = regions[i];
				m_lowRegions.Add(region);
				region.AddRef();
			}
		}

		internal IGaugeHost FindElementAt(int x, int y, Graphics graphics)
		{
			List<HitRegion> regions = m_lowRegions;
			// Scanning backwards returns the most recently added region first, so later entries
			// win where regions overlap. Owners with hit testing disabled are passed over.
			for (int i = regions.Count - 1; i >= 0; i--)
			{
				HitRegion region = regions[i];
				if (region.Owner.IsHitTestEnabled() && region.HitTest(x, y, graphics))
				{
					return region.Owner;
				}
			}
			return null;
		}

		internal HitRegion FindRegion(IGaugeHost element)
		{
			if (element != null)
			{
				List<HitRegion> regions = m_lowRegions;
				for (int i = regions.Count - 1; i >= 0; i--)
				{
					// Matches by reference and returns the last entry for that owner; a null
					// element returns null.
					if (object.ReferenceEquals(regions[i].Owner, element))
					{
						return regions[i];
					}
				}
			}
			return null;
		}

		internal void DeselectAll()
		{
			GaugeContainer container = m_container;
			List<HitRegion> regions = m_lowRegions;
			for (int i = regions.Count - 1; i >= 0; i--)
			{
				IGaugeHost element = regions[i].Owner;
				// Posts a false notification to the renderer of every hit-test-enabled element, in
				// reverse list order.
				if (element.IsHitTestEnabled())
				{
					IGaugeRenderer renderer = element.GetRenderer();
					if (renderer != null)
					{
						container.PostNotification(renderer, element, false);
					}
				}
			}
		}

		internal void RemoveFromGauge(GaugeBase gauge)
		{
			GaugeContainer container = m_container;
			List<HitRegion> regions = m_lowRegions;
			for (int i = regions.Count - 1; i >= 0; i--)
			{
				IGaugeHost element = regions[i].Owner;
				// Uses GetHitTestable rather than IsHitTestEnabled, and only touches elements
				// whose renderer is this very gauge.
				if (element.GetHitTestable())
				{
					IGaugeRenderer renderer = element.GetRenderer();
					if (object.ReferenceEquals(renderer, gauge))
					{
						container.PostNotification(renderer, element, false);
					}
				}
			}
		}

		internal void SetActiveLayer(ElementMode mode)
		{
			if (mode == ElementMode.Low)
			{
				m_current = m_lowRegions;
				return;
			}
			if (mode == ElementMode.Medium)
			{
				m_current = m_mediumRegions;
				return;
			}
			if (mode == ElementMode.High)
			{
				m_current = m_highRegions;
				return;
			}
			m_current = null;
		}

		internal void ClearLayer(ElementMode mode)
		{
			List<HitRegion> regions = null;
			if (mode == ElementMode.Low)
			{
				regions = m_lowRegions;
			}
			else if (mode == ElementMode.Medium)
			{
				regions = m_mediumRegions;
			}
			else if (mode == ElementMode.High)
			{
				regions = m_highRegions;
			}
			// The mode must be Low, Medium or High; any other value leaves regions null and the
			// loop throws.
			for (int i = 0; i < regions.Count; i++)
			{
				regions[i].Release();
			}
			regions.Clear();
		}
	}
}
