/*
 * Shared base of the projection views. It owns the transformation that turns source items into
 * result items and registers itself as that transformation's Owner. Each result row it builds is a
 * UnaryRow linking a source row to its transformed item. Subclasses store those rows and forward
 * edits to the transformation through UpdateRow.
 */
using System;
using C1.LiveLinq.Collections;
using C1.LiveLinq.DataStructures;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Projection
{
	internal abstract class ProjectionView<TSource, TResult> : UnaryView<TSource, TResult>
	{
		internal readonly UnaryTransformation<TSource, TResult> _transformation;

		protected ProjectionView(UnaryViewArguments<TSource> args, UnaryTransformation<TSource, TResult> transformation)
			:base(args)
		{
			_transformation = transformation;
			_transformation.Owner = this;
		}

		#region Processing updates

		protected void UpdateRow(UnaryRow<TSource, TResult> row, int ordinal, bool sourceItemModified)
		{
			_transformation.UpdateRow(row, ordinal, sourceItemModified);
		}

		/// <summary>
		/// Virtual, so subclasses can build another row type; the one-argument overload below
		/// transforms the source item and then calls this.
		/// </summary>
		protected virtual UnaryRow<TSource, TResult> CreateRow(ViewRow<TSource> source, TResult result)
		{
			var row = new UnaryRow<TSource, TResult>(source, result, this);
			return row;
		}
		
		protected UnaryRow<TSource, TResult> CreateRow(ViewRow<TSource> source)
		{
			return CreateRow(source, _transformation.Transform(source.Item));
		}
		#endregion

		#region Children

		// if source operator has default item creation mechanism, we can create transformed copy of it as a new item
		public override Func<TResult> CreateNewItem
		{
			get
			{
				// A creator is offered only when the source has one; it transforms a newly created
				// source item.
				return Source.View.CreateNewItem != null ? new Func<TResult>(CreateNewResult) : base.CreateNewItem;
			}
		}

		TResult CreateNewResult()
		{
			// The source's creator is read again at call time and may be null by then, which
			// throws.
			if( Source.View.CreateNewItem == null )
				throw new InvalidOperationException(EMCommon.CreateNew_IsDirty);

			return _transformation.Transform(Source.View.CreateNewItem());
		}
		#endregion

		#region Misc
		public override Transformation<TResult> Transformation
		{
			get { return _transformation; }
		}

		public override OperatorType OpType
		{
			get { return OperatorType.Projection; }
		}

		internal override bool ProducesNewRows
		{
			get { return true; }
		}

		public abstract void ProcessResultSelectorChanged();
		#endregion
	}
}
