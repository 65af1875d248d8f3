/*
 * Supplies the shared behaviour of two-input views whose items come from an outer and an inner
 * view of one item type. Property initialization and the update target go to the outer view, and a
 * deleted row is routed to whichever input owns it. Deleting, clearing and deleted-state support
 * are allowed only when both inputs allow them. Before the base constructor runs, PrepareArgs
 * replaces an inner view that already holds the outer view's rows with a clone or an identity
 * projection over it. The exposed row and item properties are the intersection of both inputs'
 * properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.Collections;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.MetaData;
using C1.LiveLinq.MetaData.Attributes;
using C1.LiveLinq.LiveViews.Projection;

namespace C1.LiveLinq.LiveViews.Union
{
	/// <summary>
	/// Base class for UnionView and ConcatView.
	/// </summary>
	/// <typeparam name="T">The type of the items in the view.</typeparam>
	internal abstract class UnionBaseView<T> : BinaryView<T, T, T>
	{
		protected ViewImpl<T> _first, _second;

		public override void InitUpdaterProperties(UpdaterProperty[] properties)
		{
			Outer.View.InitUpdaterProperties(properties);
		}

		public override Func<T> CreateNewItem
		{
			// Falls back to the inner view's factory only when the outer view supplies none.
			get { return Outer.View.CreateNewItem ?? Inner.View.CreateNewItem; }
		}

		internal override ViewImpl UpdateTarget
		{
			get { return Outer.View; }
		}

		public override bool CanDelete
		{
			get { return Outer.View.CanDelete && Inner.View.CanDelete; }
		}

		public override void Delete(ViewRow row)
		{
			// The outer view is checked first. A row owned by neither input is left alone without
			// an error.
			if (Outer.View.HasRowsOf(row.Owner))
				Outer.View.Delete(row);
			else if (Inner.View.HasRowsOf(row.Owner))
				Inner.View.Delete(row);
		}

		public override bool CanClear
		{
			get { return Outer.View.CanClear && Inner.View.CanClear; }
		}

		public override void Clear()
		{
			// The outer view is cleared before the inner one, so an exception from the outer clear
			// leaves the inner view untouched.
			Outer.View.Clear();
			Inner.View.Clear();
		}

		private static BinaryViewArgs<T, T> PrepareArgs(BinaryViewArgs<T, T> args)
		{
			var inner = args.Inner.View;
			if (!inner.HasRowsOf(args.Outer.View))
				return args;
			// Relation-type inner views are cloned. Any other kind is wrapped in an identity
			// projection, a set view for sets or otherwise a list view that keeps the inner order,
			// and the update-target flag is carried over.
			if (inner.OpType == Optimization.LogicalOperators.OperatorType.Relation)
				args.Inner = inner.Clone().ToArg();
			else
			{
				// the inner view shares rows with the outer view, so wrap it in an identity projection for the inner argument:
				var vArgs = new UnaryViewArguments<T>
				{
					Source = inner.ToArg(),
					IsUpdateTarget = args.Inner.IsUpdateTarget
				};
				ViewImpl<T> wrapper =
					inner.Type == ViewType.Set
						? new ProjectionSetView<T, T>(vArgs, IdentityUnaryTransformation<T>.Instance)
						: new ProjectionListView<T, T>(vArgs, IdentityUnaryTransformation<T>.Instance, inner.Order);
				args.Inner = wrapper.ToArg();
			}
			return args;
		}

		protected UnionBaseView(BinaryViewArgs<T, T> args)
			: base(PrepareArgs(args))
		{
			_first = args.Outer.View;
			_second = args.Inner.View;
		}

		public override bool IsDeletedStateAvailable
		{
			get { return Outer.View.IsDeletedStateAvailable && Inner.View.IsDeletedStateAvailable; }
		}

		internal override bool ProducesNewRows
		{
			get { return false; }
		}

		protected override bool HasRowsOfCore(ViewImpl<T> view)
		{
			return Outer.View.HasRowsOf(view) || Inner.View.HasRowsOf(view);
		}

		internal override bool MayHaveTwoUpdateTargets
		{
			get { return true; }
		}

		private IEnumerable<TProperty> GetPropertiesIntersection<TProperty, TKey>(PropertyDescriptorCollection outer, PropertyDescriptorCollection inner, Func<TProperty, TKey> keySelector, Func<TProperty, TProperty, TProperty> selector)
		{
			// Works as an inner join on the key. A property is kept only when both sides have one
			// with an equal key, and the selector merges each matching pair. Duplicate keys yield
			// one result for each pair.
			return outer.Cast<TProperty>().Join(inner.Cast<TProperty>(), keySelector, keySelector, selector);
		}

		protected override ViewRowPropertyDescriptorCollection CreateRowPropertyCollection()
		{
			// Row properties are matched by their underlying item property, and the result is
			// read-only when either side's property is read-only.
			var properties = GetPropertiesIntersection<IViewRowProperty, PropertyDescriptor>(Outer.View.Properties, Inner.View.Properties, p => p.ItemProperty, (op, ip) => op.Clone(op.IsReadOnly || ip.IsReadOnly));
			return new ViewRowPropertyDescriptorCollection(properties.Cast<ViewRowPropertyDescriptor>().ToArray());
		}

		protected override PropertyDescriptorCollection CreateItemPropertyCollection()
		{
			// Item properties are matched by name, and the outer descriptor is kept.
			IEnumerable<PropertyDescriptor> properties = GetPropertiesIntersection<PropertyDescriptor, string>(Outer.View.ItemProperties, Inner.View.ItemProperties, p => p.Name, (op, ip) => op);
			return new PropertyDescriptorCollection(properties.ToArray());
		}

		public override bool ItemsAreEnhanced
		{
			get { return Outer.View.ItemsAreEnhanced && Inner.View.ItemsAreEnhanced; }
		}
	}
}
