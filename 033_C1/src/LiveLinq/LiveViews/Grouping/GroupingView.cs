/*
 * Base for group-by views that assigns each source row to the group for the key its key selector
 * returns. _groupMap records which group currently holds each source row, so edits and removals
 * find the old group even after the key has changed. ProcessLog applies source changes in batches
 * by new key: it adds, moves or removes rows between groups and drops groups left empty unless
 * _dontRemoveEmptyGroups is nonzero. Subclasses supply group storage through GetRow, RemoveGroup,
 * Clone and FixGroupOrdinal. Group rows are not updatable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.Transformation;
using C1.LiveLinq.Metadata;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Grouping
{
	/// <summary>
	/// Base view for Group operator.
	/// </summary>
	internal abstract class GroupingView<TSource, TKey, TElement> : UnaryView<TSource, GroupView<TKey, TElement>>, IGroupingView<TSource, TKey, TElement>
	{
		/// <summary>
		/// Evaluated once per constructed generic type, because static fields of a generic class
		/// are per closed type.
		/// </summary>
		protected static readonly bool Tracing = Trace.IsEnabledFor(typeof(GroupingView<,,>)); 

		protected readonly Function<TSource, TKey> _keySelector;
		public UnaryTransformation<TSource, TElement> ElementTransformation { get; private set; }

		/// <summary>
		/// Each source row maps to exactly one group; AddRow rejects a second entry for the same
		/// row.
		/// </summary>
		protected Dictionary<ViewRow<TSource>, GroupRow<TSource, TKey, TElement>> _groupMap;

		protected GroupingView(UnaryViewArguments<TSource> args, Function<TSource, TKey> keySelector, UnaryTransformation<TSource, TElement> elementTransformation)
			: base(args.DestroyOrder())
		{
			_keySelector = keySelector;
			ElementTransformation = elementTransformation;
		}

		protected override void Initialize()
		{
			_groupMap = new Dictionary<ViewRow<TSource>, GroupRow<TSource, TKey, TElement>>();
			// A key selector that is a plain property path records the matching source property in
			// SourceKeyProperty; otherwise it stays null.
			PropertyPath sourcePath = PropertyPath.From(_keySelector.Expression);
			if (sourcePath != null)
				SourceKeyProperty = Source.View.Properties[sourcePath.Name];

			base.Initialize();
			Source.View.Log.RequestPinningInfo(); // is immutable for immediate unpin
		}

		private IViewResultInfo _resultInfo;
		public override IViewResultInfo ResultInfo
		{
			get
			{
				// Built on first access and cached.
				if (_resultInfo == null)
					_resultInfo = new GroupingResultInfo(_keySelector, Source.View.ResultInfo, ItemProperties);

				return _resultInfo;
			}
		}

		protected abstract GroupRow<TSource, TKey, TElement> GetRow(TKey key, bool create, bool raiseEvents, out int ordinal);
		protected abstract bool RemoveGroup(GroupRow<TSource, TKey, TElement> group, int groupOrdinal);

		protected abstract GroupingView<TSource, TKey, TElement> Clone(UnaryViewArguments<TSource> args, Function<TSource, TKey> keySelector);

		/// <summary>
		/// Reports that grouping results keep a reference to the source argument only when the key
		/// selector does, and then only through the Key property.
		/// </summary>
		private sealed class GroupingResultInfo : IViewResultInfo, IArgRefPreservation
		{
			private readonly bool _keyPreservesArgRef;
			private readonly PropertyDescriptorCollection _groupProperties;

			internal GroupingResultInfo(Function<TSource, TKey> keySelector, IViewResultInfo sourceResultInfo, PropertyDescriptorCollection groupProperties)
			{
				_keyPreservesArgRef = keySelector.DoesFuncPreserveRefToArg(sourceResultInfo);
				_groupProperties = groupProperties;
			}
			bool IArgRefPreservation.DoesResultPreserveArgRef(PropertyPath property)
			{
				// For example, with a reference-preserving key selector, "Key" yields true and
				// "Content" yields false.
				return _keyPreservesArgRef && property.Name == "Key";
			}
			/// <summary>
			/// The argument ordinal is ignored; the answer depends only on the key selector.
			/// </summary>
			public bool DoesResultPreserveArgRef(int argOrdinal)
			{
				return IsResultPreservesArgRef;
			}
			public bool IsResultPreservesArgRef
			{
				get { return _keyPreservesArgRef; }
			}
			public ExpressionBinding GetBindingOf(PropertyPath property)
			{
				// not (yet) supported for GroupViews
				return null;
			}
			public PropertyDescriptorCollection CreateItemPropertiesOf(PropertyPath path)
			{
				// An empty path describes the group row itself (Key and Content); longer paths use
				// the generic fallback.
				if (path.Length == 0)
					return _groupProperties;

				return Transformation<TElement>.FallbackCreateItemPropertiesOf(path);
			}

		}

		public ViewRowPropertyDescriptor SourceKeyProperty { get; set; }

		protected override PropertyDescriptorCollection CreateItemPropertyCollection()
		{
			// Group rows expose exactly these two properties, Key and Content.
			return new PropertyDescriptorCollection(new PropertyDescriptor[] { GroupView<TKey, TElement>.KeyProperty, GroupView<TKey, TElement>.ContentProperty });
		}
		public override PropertyDescriptor DefaultPublicProperty
		{
			get { return PublicProperties["Content"]; }
		}

		public ViewRowPropertyDescriptorCollection ElementRowProperties
		{
			get
			{
				// Built once: each element property gets an updater property, and the same array
				// is passed first to the transformation and then to CreateRowProperties.
				if (_elementRowProperties == null)
				{
					var updaterProperties = ElementProperties.Cast<PropertyDescriptor>().Select(p => new UpdaterProperty(PropertyPath.From(p))).ToArray();
					ElementTransformation.CreateSourceProperties(updaterProperties);
					_elementRowProperties = ElementProperties.CreateRowProperties(updaterProperties);
				}
				return _elementRowProperties;
			}
		}

		public PropertyDescriptorCollection ElementProperties
		{
			get
			{
				if (_elementProperties == null)
				{
					_elementProperties = ElementTransformation.CreateItemProperties();
				}
				return _elementProperties;
			}
		}

		private ViewRowPropertyDescriptorCollection _elementRowProperties;
		private PropertyDescriptorCollection _elementProperties;

		internal override bool MarkRowsAsDetachedBeforeRebuild { get { return false; } }
		internal override bool ProducesNewRows { get { return true; } }
		public override OperatorType OpType { get { return OperatorType.Grouping; } }
		public override bool IsDeletedStateAvailable { get { return true; } }

		/// <summary>
		/// Counter that suppresses removal of empty groups while nonzero; CheckGroupIsEmpty and
		/// RebuildCore read it.
		/// </summary>
		internal int _dontRemoveEmptyGroups;

		public TKey SelectKey(TSource item)
		{
			try
			{
				// Any exception from the selector is rethrown as InvalidOperationException that
				// names the item and keeps the original as inner exception.
				return _keySelector.Invoke(item);
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(EMCommon.ExceptionInKeySelector.InvariantFormat(item), ex);
			}
		}

		public TKey SelectKey(ViewRow<TSource> row)
		{
			return SelectKey(row.Item);
		}

		/// <summary>
		/// Re-evaluates one row's key; if it differs from the group's key, the row is removed from
		/// this group and added to the group for the new key, which GetRow creates with an Add
		/// event if needed. Pinned rows and rows in pinned groups stay where they are.
		/// </summary>
		internal void ProcessKeyChange(ViewRow<TSource> row, GroupRow<TSource, TKey, TElement> group, int groupOrdinal)
		{
			Debug.Assert(row.RowStateInternal != ViewRowState.Detached);
			if (row.IsPinned || group.IsPinned) // pinned groups: disallow moving pinned items out (could be viewed as bug)
				return;

			TKey newKey = SelectKey(row);
			if (group.KeyIs(newKey)) return;

			RemoveRow(group, groupOrdinal, row, row.Item);
			// While either side is unpinning, the old group is not removed even if it is now
			// empty.
			if (!(row.IsUnpinning || group.IsUnpinning))
				CheckGroupIsEmpty(group, groupOrdinal);
			AddRow(newKey, row);
		}

		private bool CheckGroupIsEmpty(GroupRow<TSource, TKey, TElement> group, int groupOrdinal)
		{
			// Short-circuits, so RemoveGroup runs only when removal is allowed and the group is
			// empty; true means the group was actually removed.
			return _dontRemoveEmptyGroups == 0 &&
				   ((IGroupImpl)group.Impl).Count == 0 &&
				   RemoveGroup(group, groupOrdinal);
		}

		protected override void ProcessLog(SourceChanges<TSource> changes)
		{
			//Changes are first reordered, because we don't want change notifications for groups/subviews we're destroying again later.
			var changesByKeys = changes.GroupBy(c => SelectKey(c.Row));
			foreach (var keyChanges in changesByKeys)
			{
				int newRowOrdinal;
				GroupRow<TSource, TKey, TElement> newRow = GetRow(keyChanges.Key, true, true, out newRowOrdinal);
				foreach (var change in keyChanges)
				{
					switch (change.Type)
					{
						case RowChangeType.Add:
							AddRow(newRow, newRowOrdinal, change.Row);
							break;
						case RowChangeType.Modify:
						case RowChangeType.Replace:
							{
								int oldRowOrdinal;
								// The old group comes from _groupMap, because the row's key may
								// already differ from the key it was grouped under.
								GroupRow<TSource, TKey, TElement> oldRow = FindRow(change.Row, out oldRowOrdinal);
								// Only Replace carries the previous item; for Modify the default
								// value is passed.
								var oldItem = change.Type == RowChangeType.Replace ? change.AlternativeItem : default(TSource);

								oldRow.Impl.OnSourceRowEdited(change.Row, (change.Type == RowChangeType.Replace), oldItem);
								// If the key is unchanged or pinning holds the row in place, the
								// row stays put and its group only reports a modification.
								if (newRow == oldRow || change.Row.IsPinned || oldRow.IsPinned)
								{
									OnChanged(oldRow, RowChangeType.Modify, oldRowOrdinal);
								}
								else // new key, new row
								{
									// The item used for removal is the current item for Modify and
									// the previous item for Replace.
									RemoveRow(oldRow, oldRowOrdinal, change.Row, change.Type == RowChangeType.Modify ? change.Row.Item : change.AlternativeItem);
									if (!(oldRow.IsUnpinning || change.Row.IsUnpinning || change.Pinning.IsUnpinning))
									{
										if (CheckGroupIsEmpty(oldRow, oldRowOrdinal))
										{
											// In a list view, removing a group that sits before
											// newRow shifts newRow down by one, so the cached
											// ordinal would be stale.
											newRowOrdinal = -1; // clear ordinal, so it gets recalculated below, if needed.
										}
									}
									AddRow(newRow, newRowOrdinal, change.Row);
								}
							}
							break;
						case RowChangeType.Remove:
							// The group is found through _groupMap rather than by key; an unknown
							// row is ignored.
							RemoveRow(change.Row, change.AlternativeItem);
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}

				// Drops the batch's group if it ended up empty.
				CheckGroupIsEmpty(newRow, newRowOrdinal); // Ordinal is correct, at least if not Set.
			}
		}

		/// <summary>
		/// The default keeps the ordinal as given; GroupingListView overrides it to repair stale
		/// ordinals.
		/// </summary>
		protected virtual void FixGroupOrdinal(GroupRow<TSource, TKey, TElement> group, ref int groupOrdinal) { }

		protected IGroupImpl<TSource, TKey, TElement> CreateGroupImpl(TKey key)
		{
			// An identity element transformation uses SimpleGroup; any other uses ElementGroup.
			IGroupImpl<TSource, TKey, TElement> impl = ElementTransformation.IsIdentityTransformation
				? (IGroupImpl<TSource, TKey, TElement>)new SimpleGroup<TSource, TKey, TElement>(this, key)
				: new ElementGroup<TSource, TKey, TElement>(this, key);

			impl.EnsureInitialized(false);
			return impl;
		}

		protected GroupView<TKey, TElement> CreateGroup(TKey key)
		{
			IGroupImpl<TSource, TKey, TElement> dummy;
			return CreateGroup(key, out dummy);
		}

		protected GroupView<TKey, TElement> CreateGroup(TKey key, out IGroupImpl<TSource, TKey, TElement> impl)
		{
			impl = CreateGroupImpl(key);
			return impl.Wrapper;
		}

		protected GroupView<TKey, TElement> CreateGroup(TKey key, IEnumerable<ViewRow<TSource>> sources)
		{
			IGroupImpl<TSource, TKey, TElement> impl;
			GroupView<TKey, TElement> group = CreateGroup(key, out impl);
			foreach (var row in sources) impl.AddInternal(row, true);
			return group;
		}

		protected GroupRow<TSource, TKey, TElement> FindRow(ViewRow<TSource> row, out int groupOrdinal)
		{
			// An unmapped row returns null with ordinal -1.
			groupOrdinal = -1;
			GroupRow<TSource, TKey, TElement> r;
			if (_groupMap.TryGetValue(row, out r))
				FixGroupOrdinal(r, ref groupOrdinal);
			return r;
		}

		protected void RemoveGroup(IGroupImpl<TSource, TKey, TElement> groupImpl, int groupOrdinal)
		{
			var group = (groupImpl.Row as GroupRow<TSource, TKey, TElement>);
			RemoveGroup(group, groupOrdinal);
		}

		protected bool IsValidGroupOrdinal(GroupRow<TSource, TKey, TElement> row, int ordinal)
		{
			// Set views accept any ordinal.
			if (Type == ViewType.Set) return true; // set-based groupviews don't care about ordinal...
			return ordinal >= 0 && ordinal < this.Count && ReferenceEquals(this[ordinal], row);
		}
		void IGroupingView<TSource, TKey, TElement>.ResetSourceLogs()
		{
			ResetSourceLogs();
		}

		public override void PurgeEmptyGroups()
		{
			// finally remove empty groups..
			var groupsToDelete = (from g in this where g.Item.Count() == 0 select g).ToList();
			foreach (GroupRow<TSource, TKey, TElement> group in groupsToDelete)
				RemoveGroup(group, -1);
		}

		// part of construction: create group object (+ impl)
		protected GroupRow<TSource, TKey, TElement> CreateRow(TKey key)
		{
			return new GroupRow<TSource, TKey, TElement>(CreateGroupImpl(key), this);
		}

		protected void AddRow(GroupRow<TSource, TKey, TElement> group, int groupOrdinal, ViewRow<TSource> row)
		{
			// The ordinal is repaired before it is used in the Modify event.
			FixGroupOrdinal(group, ref groupOrdinal);

			try
			{
				// Dictionary.Add throws ArgumentException for a key it already holds, so a row
				// that is already grouped is reported as an unsupported duplicate before the group
				// changes.
				_groupMap.Add(row, group);
			}
			catch (ArgumentException)
			{
				throw new InvalidOperationException(EMLiveViews.LiveViews_DuplicatesNotSupported.InvariantFormat(row));
			}

			group.Impl.AddInternal(row, true);
			OnChanged(group, RowChangeType.Modify, groupOrdinal);
		}

		private void AddRow(TKey key, ViewRow<TSource> row)
		{
			int index;
			GroupRow<TSource, TKey, TElement> group = GetRow(key, true, true, out index);
			AddRow(group, index, row);
		}

		protected bool RemoveRow(ViewRow<TSource> row, TSource oldItem)
		{
			int groupOrdinal;
			GroupRow<TSource, TKey, TElement> group = FindRow(row, out groupOrdinal);
			if (group == null) return false;

			return RemoveRow(group, groupOrdinal, row, oldItem);
		}

		protected bool RemoveRow(GroupRow<TSource, TKey, TElement> group, int groupOrdinal, ViewRow<TSource> row, TSource oldItem)
		{
			Trace.WriteLineIf(Tracing, "Item: {0}", row);

			IGroupImpl<TSource, TKey, TElement> impl = group.Impl;
			FixGroupOrdinal(group, ref groupOrdinal);

			// The map entry and Modify event change only if the group really held the row; on
			// false nothing else is touched.
			bool success = impl.RemoveInternal(row, oldItem);
			if (success)
			{
				_groupMap.Remove(row);
				OnChanged(group, RowChangeType.Modify, groupOrdinal);
			}

			return success;
		}

		protected struct Preprocessed
		{
			public GroupRow<TSource, TKey, TElement> Row;
			public int Ordinal;
		}

		internal override ViewImpl UpdateTarget { get { return null; } }
		public override void InitUpdaterProperties(UpdaterProperty[] properties)
		{
			// Group views cannot be written back, so every updater property is marked
			// non-updatable.
			MakeNonUpdatable(properties);
		}

		protected GroupRow<TSource, TKey, TElement> GetRow(TKey key, bool create, bool raiseEvents)
		{
			int dummy;
			return GetRow(key, create, raiseEvents, out dummy);
		}

		/// <summary>
		/// Produces a group with the default key that has no GroupRow and is not added to this
		/// view.
		/// </summary>
		public override Func<GroupView<TKey, TElement>> CreateNewItem { get { return () => CreateGroup(default(TKey)); } }

		protected sealed override UnaryView<TSource, GroupView<TKey, TElement>> Clone(UnaryViewArguments<TSource> args)
		{
			// Grouping cannot serve as an update target; other clones keep the same key selector.
			if (args.IsUpdateTarget)
				throw new InvalidOperationException(EMLiveViews.Grouping_CantBeUpdateTarget);

			return Clone(args, _keySelector);
		}

		ListenerTracker IGroupingView<TSource, TKey, TElement>.Listeners { get { return Listeners; } }

		protected override IPropertyChangeListener<GroupView<TKey, TElement>> CreateResulItemListener()
		{
			// No item listener is installed for group items.
			return PropertyChangeListener<GroupView<TKey, TElement>>.Null;
		}
		protected override List<KeyValuePair<int?, System.Linq.Expressions.LambdaExpression>> GetUsedExpressions()
		{
			var expressions = base.GetUsedExpressions();
			expressions.Add(0, _keySelector.Expression);
			expressions.Add(0, ElementTransformation.Function.Expression);
			return expressions;
		}
	}
}
