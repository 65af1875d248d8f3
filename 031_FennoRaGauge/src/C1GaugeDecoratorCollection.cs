using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
	/// <summary>
	/// Represents a collection of <see cref="T:C1GaugeDecorator"/> classes.
	/// </summary>
	public class C1GaugeDecoratorCollection : Collection<C1GaugeDecorator>
	{
		/// <summary>
		/// Gets the value of the <see cref="C1Gauge"/> the <see cref="C1GaugeDecoratorCollection"/> belongs to.
		/// </summary>
		/// <value>The value of the <see cref="C1Gauge"/>.</value>
		internal C1Gauge Gauge { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="C1GaugeDecoratorCollection"/> class.
		/// </summary>
		/// <param name="gauge">The value of <see cref="C1Gauge"/> the <see cref="C1GaugeDecoratorCollection"/>
		/// belongs to.</param>
		internal C1GaugeDecoratorCollection(C1Gauge gauge)
		{
			// Gauge must be non-null, because every mutation reads Gauge.Context.
			this.Gauge = gauge;
		}

		/// <summary>
		/// Inserts an item into the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should
		/// be inserted.</param>
		/// <param name="item">The value of the <see cref="C1GaugeDecorator"/> to insert.</param>
		protected override void InsertItem(int index, C1GaugeDecorator item)
		{
			// The item is inserted before Context is set, so the decorator is already in the
			// collection when it first lays out. Null items are not guarded and would fail at
			// item.Context.
			base.InsertItem(index, item);

			item.Context = Gauge.Context;
			item.UpdateLayout(UpdateLayoutReason.DefinitionChanged);

			// Panels are fixed after the new decorator has joined the context.
			this.Gauge.Context.FixDecoratorPanels();
		}

		/// <summary>
		/// Removes all  <see cref="C1GaugeDecorator"/>, from the collection.
		/// </summary>
		protected override void ClearItems()
		{
			// A copy is taken first, because after base.ClearItems the collection no longer lists
			// the items whose Context must be cleared.
			List<C1GaugeDecorator> localCopy = new List<C1GaugeDecorator>(this);
			base.ClearItems();
			foreach (var item in localCopy)
			{
				// Clearing Context unsubscribes from layout events and removes the cached visuals
				// from the old context.
				item.Context = null;
			}
			this.Gauge.Context.FixDecoratorPanels();
			this.Gauge.UpdateLayout();
		}

		/// <summary>
		/// Removes the <see cref="C1GaugeDecorator"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should
		/// be removed.</param>
		protected override void RemoveItem(int index)
		{
			// The item is captured before removal so that it can still be detached afterwards.
			C1GaugeDecorator item = this[index];
			base.RemoveItem(index);

			item.Context = null;
			this.Gauge.Context.FixDecoratorPanels();
			this.Gauge.UpdateLayout();
		}

		/// <summary>
		/// Replaces the <see cref="C1GaugeDecorator"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which item should
		/// be replaced.</param>
		/// <param name="item">The new value for the <see cref="C1GaugeDecorator"/>.</param>
		protected override void SetItem(int index, C1GaugeDecorator item)
		{
			// The old item is detached and, as in InsertItem, the new item joins the context.
			C1GaugeDecorator oldItem = this[index];
			base.SetItem(index, item);

			oldItem.Context = null;
			item.Context = Gauge.Context;
			item.UpdateLayout(UpdateLayoutReason.DefinitionChanged);

			this.Gauge.Context.FixDecoratorPanels();
			this.Gauge.UpdateLayout();
		}
	}
}
