using System.Collections;

namespace C1.C1Flash.SlideDesigner
{
	/// <summary>
	/// The elements of a design panel, painted in this order (the last on top).
	/// </summary>
	internal class UIElementCollection : CollectionBase
	{
		private DesignPanel _owner;

		public UIElementCollection(DesignPanel owner)
		{
			_owner = owner;
		}

		public void Add(UIElement element)
		{
			element._panel = _owner;
			List.Add(element);
			_owner.Invalidate();
		}

		public void Remove(UIElement element)
		{
			List.Remove(element);
			element._panel = null;
			_owner.Invalidate();
		}

		public bool Contains(UIElement element)
		{
			return List.Contains(element);
		}

		public UIElement this[int index]
		{
			get { return (UIElement)List[index]; }
		}
	}
}
