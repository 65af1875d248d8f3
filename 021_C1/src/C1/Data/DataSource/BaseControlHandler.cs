/*
 * Connects a UI control to a data source so the control's lookup columns can be filled and only
 * its visible rows loaded. A base handler is given a control and walks the control's type
 * hierarchy to find a registered typed handler. It creates that handler and links the two through
 * one shared `_friend` field, so the typed handler reads Control, Source and settings from its
 * owner. TakeSourceFrom turns a source object into an IControlHandlerSource; setting it attaches
 * to the source and runs Apply, which the base handler forwards to the typed one. Attachments are
 * kept as IDisposable values and disposed before being replaced. Between BeginInit and EndInit,
 * attaching waits and is then posted once.
 */
using System;
using SmartAssembly.Attributes;
using C1.LiveLinq;
using System.ComponentModel;
using System.Windows;
using System.Collections;
using System.Reflection;
using System.Collections.Specialized;
using System.ComponentModel.Design.Serialization;
using SmartAssembly.Serialization;
using System.ComponentModel.Design;
using C1.Data.DataSource.Loaders;
using System.Windows.Controls.DomainServices;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using C1.Data.DataSource.ACL;
using C1.Data.ClientDb.Metadata;
using C1.LiveLinq.Utils;
using C1.LiveLinq.LiveViews;
using System.ComponentModel.DataAnnotations;
using C1.LiveLinq.Threading;
using C1.Data.Util;

namespace C1.Data.DataSource
{
	public abstract class BaseControlHandler : DependencyObject, IDisposable, ISupportInitialize
	{
		/// <summary>
		/// Registry of (type-name prefix, handler type) pairs kept in registration order and
		/// searched by RequestControlHandlerType.
		/// </summary>
		[DoNotPrune]
		[DoNotObfuscate]
		static List<Tuple<string, Type>> ControlHandlerTypes = new List<Tuple<string, Type>>();

		[DoNotObfuscate, DoNotPrune]
		internal static void RegisterControlHandlerType(string controlType, Type handlerType)
		{
			ControlHandlerTypes.Add(Tuple.Create(controlType, handlerType));
		}

		internal static Type RequestControlHandlerType(string controlType)
		{
			// The first entry whose prefix starts the given name wins. For example, with "A.Grid"
			// registered before "A.GridEx", the name "A.GridEx" resolves to the "A.Grid" handler.
			// The result is null when nothing matches.
			return ControlHandlerTypes.Where(x => controlType.StartsWith(x.Item1)).Select(x => x.Item2).FirstOrDefault();
		}

		/// <summary>
		/// Starts as an empty disposable so it can be disposed before every reattach without a null
		/// check.
		/// </summary>
		IDisposable _ctlAttachment = Disposable.Empty;
		IDisposable _srcAttachment = Disposable.Empty;
		/// <summary>
		/// One link used in two roles. On a base handler it holds the typed handler, and on a typed
		/// handler it holds the owner. IsTypedHandler decides which of Owner and TypedHandler
		/// returns it.
		/// </summary>
		private BaseControlHandler _friend;
		private object _control;
		private IControlHandlerSource _source;
		private object _sourceSource;
		/// <summary>
		/// Nesting counter. While it is above zero, column-collection events are ignored, so the
		/// handler's own column edits do not trigger lookup application again.
		/// </summary>
		internal int ChangingColumns;

		internal bool IsTypedHandler { get; set; }
		internal BaseControlHandler Owner
		{
			get { return IsTypedHandler ? _friend : null; }
			set
			{
				if (Owner == value)
					return;
				_friend = value;
				if (_friend != null)
					IsTypedHandler = true;
			}
		}
		internal BaseControlHandler TypedHandler
		{
			get { return IsTypedHandler ? null : _friend; }
			set
			{
				if (TypedHandler == value)
					return;
				_friend = value;
				if (_friend != null)
				{
					IsTypedHandler = false;
					// Setting Owner on the new typed handler turns its IsTypedHandler on, so its
					// Control, Source and settings read through to this handler.
					value.Owner = this;
				}
			}
		}

		[DoNotObfuscate, Browsable(false)]
		internal object Control
		{
			get
			{
				if (Owner != null)
					return Owner.Control;

				return _control;
			}
			set
			{
				// Only a base handler holds a control; a typed handler reads it from its owner.
				if (IsTypedHandler)
					throw new InvalidOperationException();
				if (_control == value)
					return; // no effect.

				// The old control's source attachment, control attachment and typed handler are
				// torn down first, and Source = null drops the source as well.
				_srcAttachment.Dispose();
				_ctlAttachment.Dispose();

				if (TypedHandler != null)
					TypedHandler.Dispose();
				Source = null;
				_control = value;

				// While initializing, or when a reattach is already posted, attaching is left to
				// the ReattachToControl that EndInit posts.
				if (!IsDesignTime && !IsInitializing && !_reattachIsScheduled)
					ReattachToControl();
			}
		}

		[DoNotPrune, DoNotObfuscate]
		internal virtual IDisposable AttachToControl()
		{
			if (Control == null)
				return Disposable.Empty;
			// Apply runs before the column events are hooked, so existing columns get lookups now
			// and later additions arrive through OnColumnCollectionChanged.
			Apply();

			var cols = GetColumns(Control);
			if (cols == null)
				return Disposable.Empty; // no columns? quit now.

			var observableColumns = cols as INotifyCollectionChanged;
			if (observableColumns != null)
				observableColumns.CollectionChanged += OnColumnCollectionChanged;

			return AsDisposable(() =>
			{
				if (observableColumns != null)
					observableColumns.CollectionChanged -= OnColumnCollectionChanged;
			});
		}

		internal IDisposable BaseAttachToControl()
		{
			// Walks from the control's own type up through its base types, so a handler registered
			// for a base class also serves derived controls, and the most derived match wins. The
			// result is an empty attachment when no type matches.
			for (var type = _control.GetType(); type != null; type = type.BaseType)
			{
				var typedHandlerType = RequestControlHandlerType(type.FullName);
				if (typedHandlerType != null)
				{
					// The typed handler's attachment is what ReattachToControl stores as this
					// handler's control attachment.
					TypedHandler = typedHandlerType.CreateInstance<BaseControlHandler>();
					return TypedHandler.AttachToControl();
				}
			}
			return Disposable.Empty;
		}

		[DoNotPrune, DoNotObfuscate]
		internal void ReattachToControl()
		{
			_ctlAttachment.Dispose();
			if (_control != null)
				_ctlAttachment = BaseAttachToControl();
		}

		[DoNotObfuscate, DoNotPrune]
		internal virtual IC1DataSource GetDataSource()
		{
			if (Owner != null)
				return Owner.GetDataSource();
			return null;
		}

		internal IC1DataSource CurrentDataSource { get; private set; }

		private void UpdateCurrentDataSource()
		{
			// Resolution always runs on the base handler. It throws when there is no data source
			// or its ClientScope is null, so attaching to a source requires an initialized data
			// source.
			if (Owner != null)
			{
				Owner.UpdateCurrentDataSource();
				return;
			}

			var dataSource = GetDataSource();
			if (dataSource == null)
				throw new InvalidOperationException(EMData.ControlHandler_NoDataSource);
			if (dataSource.ClientScope == null)
				throw new InvalidOperationException(EMData.ControlHandler_DataSourceIsNotInitialized);
			CurrentDataSource = dataSource;
		}

		[DoNotPrune, DoNotObfuscate]
		internal IControlHandlerSource Source
		{
			get
			{
				if (Owner != null)
					return Owner.Source;
				return _source;
			}
			private set
			{
				// The old source attachment is disposed even when the new value is null, which
				// leaves the handler detached.
				_srcAttachment.Dispose();
				_source = value;
				if (value != null)
				{
					_srcAttachment = AttachToSource();
					Apply();
				}
			}
		}

		internal virtual IDisposable AttachToSource()
		{
			UpdateCurrentDataSource();

			IDisposable attachment = null;

			// Enable virtual mode
			var src = Source as ClientViewSource;
			// Virtual mode is enabled only when all of these hold: the source is a
			// ClientViewSource in Managed mode, the handler supports virtual mode, and VirtualMode
			// is true (read from the owner for a typed handler).
			if (src != null
				&& this.SupportsVirtualMode && VirtualModeInternal == true
				&& src.VirtualMode == VirtualModeKind.Managed)
			{
				attachment = attachment.Concat(EnableVirtualMode());
			}

			// The virtual-mode attachment and the source's own control attachment become the
			// single value kept in `_srcAttachment`.
			return attachment.Concat(
				Source.AttachControlHandler(Control, this));
		}

		[DoNotPrune, DoNotObfuscate]
		internal bool TakeSourceFrom(object sourceSource)
		{
			if (Owner != null)
				return Owner.TakeSourceFrom(sourceSource);

			// A typed handler never takes a source itself, and passing the same object again
			// returns false with no change.
			if (IsTypedHandler || _sourceSource == sourceSource)
				return false;
			// The data source is checked before resolving, because GetSourceFrom passes
			// CurrentDataSource into a new CollectionViewSource.
			if (sourceSource != null)
				UpdateCurrentDataSource();
			_sourceSource = sourceSource;
			Source = GetSourceFrom(sourceSource);
			return true;
		}

		IControlHandlerSource GetSourceFrom(object sourceSource)
		{
			// Resolution order: a ClientCollectionView yields its owner; an IControlHandlerSource
			// is used as is; a factory first creates a view; an ICollectionView is wrapped;
			// anything else gives null.
			if (sourceSource == null)
				return null;

			if (sourceSource is ClientCollectionView)
				return ((ClientCollectionView)sourceSource).Owner;

			var controlHandlerSource = sourceSource as IControlHandlerSource;
			if (controlHandlerSource != null)
				return controlHandlerSource;

			var factory = sourceSource as ICollectionViewFactory;
			if (factory != null)
				sourceSource = factory.CreateView();

			var cv = sourceSource as ICollectionView;
			if (cv != null)
				return new CollectionViewSource(cv, CurrentDataSource);

			// not supported source: ignore it
			return null;
		}

		void IDisposable.Dispose()
		{
			Dispose();
		}

		internal virtual void Dispose()
		{
			// Only the base handler disposes the typed handler and clears Control, which also
			// releases its attachments. A typed handler disposes just its own two attachments.
			if (!IsTypedHandler)
			{
				if (TypedHandler != null)
					TypedHandler.Dispose();
				Control = null;
			}

			_srcAttachment.Dispose();
			_ctlAttachment.Dispose();
		}

		public virtual void Apply()
		{
			// A base handler only forwards to its typed handler; the lookup work runs where
			// IsTypedHandler is true.
			if (Source == null || IsDesignTime)
				return;
			if (TypedHandler != null)
			{
				TypedHandler.Apply();
				return;
			}
			if (!IsTypedHandler)
				return;

			// lookup. columns?
			if (AutoLookupInternal)
			{
				var columns = GetColumns(Control);
				if (columns != null)
					ApplyToLookupColumns(columns);
			}
		}

		[DefaultValue(false)]
		public bool AutoLookup
		{
			get { return (bool)GetValue(AutoLookupProperty); }
			set { SetValue(AutoLookupProperty, value); }
		}

		public static readonly DependencyProperty AutoLookupProperty =
			DependencyProperty.Register("AutoLookup", typeof(bool), typeof(BaseControlHandler), null);

		internal bool AutoLookupInternal
		{
			get
			{
				// A typed handler reads the setting from its owner, where it is actually set.
				if (Owner == null)
					return AutoLookup;
				return Owner.AutoLookup;
			}
		}

		[DoNotObfuscate, DoNotPrune]
		internal LookupInfo GetLookupInfo(string propertyName)
		{
			return Source.GetLookupInfo(propertyName);
		}

		[DoNotObfuscate, DoNotPrune]
		internal LookupInfo GetLookupInfo(string propertyName, Action<IDictionary> callback)
		{
			// Returns null without calling the callback when the property has no lookup. Otherwise
			// the callback gets the data map at once if the items are loaded, or after loading
			// through Bind.
			var info = GetLookupInfo(propertyName);
			if (info == null)
				return null;
			if (info.ItemsSource.IsLoaded)
				callback(info.FillDataMap());
			else
			{
				info.ItemsSource.Bind(e =>
				{
					callback(info.FillDataMap());
				});
				info.ItemsSource.Load();
			}

			return info;
		}

		[DoNotObfuscate, DoNotPrune]
		internal virtual object GetColumns(dynamic control)
		{
			// Only a handler whose assembly full name starts with the checked prefix reads a
			// Columns member dynamically; any other gets null unless it overrides this method.
			if (GetType().Assembly.FullName.StartsWith("C1"))
				return control.Columns as object;
			return null;
		}

		[DoNotObfuscate, DoNotPrune]
		internal virtual bool ApplyToLookupColumn(object columns, int index)
		{
			// Overrides return true when they changed the column at the index; the loop in
			// ApplyToLookupColumns relies on that result.
			return false;
		}

		[DoNotPrune, DoNotObfuscate]
		internal virtual void ApplyToLookupColumns(dynamic columns)
		{
			ChangingColumns++;
			try
			{
				int i = 0;
				// Each successful apply removes its index and restarts the scan, and the loop
				// stops after a full pass applies nothing. For example, with indexes [0,1,2], a
				// success at 1 leaves [0,2] and the scan starts over. Breaking at once also keeps
				// the list from changing inside the foreach.
				var indexes = Enumerable.Range(i, (int)columns.Count).ToList();

				bool changed = true;
				while (changed)
				{
					changed = false;
					foreach (var index in indexes)
					{
						if (ApplyToLookupColumn(columns, index))
						{
							changed = true;
							indexes.Remove(index);
							break;
						}
					}
				}
			}
			finally
			{
				ChangingColumns--;
			}
		}

		private void OnColumnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (!AutoLookupInternal || ChangingColumns > 0 || Source == null)
				return;

			var columns = sender;
			switch (e.Action)
			{
			// Replace is handled like an insert at NewStartingIndex; removals and moves need no
			// work.
			case NotifyCollectionChangedAction.Add:
			case NotifyCollectionChangedAction.Replace:
				OnColumnInserted(e.NewStartingIndex, columns);
				break;

			case NotifyCollectionChangedAction.Reset:
				ApplyToLookupColumns(columns);
				break;
			}
		}

		[DoNotPrune, DoNotObfuscate]
		internal virtual void OnColumnInserted(int index, dynamic columns)
		{
			// The column object is captured now and its index is looked up again when the posted
			// work runs, because the collection may have shifted or dropped it by then.
			var column = columns[index];
			_synced.Post(() =>
			{
				index = columns.IndexOf(column);
				if (index < 0)
					return;
				ChangingColumns++;
				try
				{
					ApplyToLookupColumn(columns, index);
				}
				finally
				{
					ChangingColumns--;
				}
			}, false);
		}

		#region Virtual Mode

		[DefaultValue(false)]
		public bool VirtualMode
		{
			get { return (bool)GetValue(VirtualModeProperty); }
			set { SetValue(VirtualModeProperty, value); }
		}

		public static readonly DependencyProperty VirtualModeProperty =
			DependencyProperty.Register("VirtualMode", typeof(bool), typeof(BaseControlHandler), null);

		internal bool VirtualModeInternal
		{
			get
			{
				return Owner == null ? VirtualMode : Owner.VirtualMode;
			}
		}

		[Browsable(false)]
		public virtual bool SupportsVirtualMode
		{
			get
			{
				// A base handler reports support only through its typed handler; typed handlers
				// override this property.
				return TypedHandler != null && TypedHandler.SupportsVirtualMode;
			}
		}

		[DoNotPrune, DoNotObfuscate]
		internal virtual IDisposable EnableVirtualMode()
		{
			return Disposable.Empty;
		}

		[DoNotPrune, DoNotObfuscate]
		internal virtual bool GetVisibleRows(out int first, out int count)
		{
			// A result of false with -1 values means no visible range is known, so LoadVisibleRows
			// loads nothing.
			first = count = -1;
			return false;
		}

		[DoNotObfuscate, DoNotPrune]
		internal void LoadVisibleRows(int prefetchDirection = 0)
		{
			var src = Source as ClientViewSource;
			int first, count;
			if (VirtualModeInternal
				&& src != null && src.VirtualMode == VirtualModeKind.Managed
				&& src.IsDataLoaded && GetVisibleRows(out first, out count))
			{
				// With PageSize 20, first 100 and count 10: toLoad is 24, first becomes 100 - 7 =
				// 93, and count becomes 24. A positive prefetch then doubles count to 48; a
				// negative one moves first back to 69 and grows count to 48.
				var toLoad = Math.Max(src.PageSize, count) + 4;
				first = Math.Max(0, first - (toLoad - count) / 2);
				count = toLoad; // add some margin for smooth scrolling

				if (prefetchDirection > 0)
					count *= 2;
				else if (prefetchDirection < 0)
				{
					var oldFirst = first;
					// first is clamped at zero, so count grows only by the rows actually added in
					// front.
					first = Math.Max(0, first - count);
					count += oldFirst - first;
				}


				src.LoadRange(first, count);
			}
		}

		[DoNotPrune, DoNotObfuscate]
		internal IDisposable WireItemsReleasing()
		{
			var src = (ClientViewSource)Source;
			// Marks the rows visible at release time as in use, so the source keeps them.
			Action<ItemsReleasingEventArgs> onItemsReleasing = e =>
			{
				int first, count;
				if (GetVisibleRows(out first, out count))
					e.MarkRangeAsInUse(first, count);
			};
			src.ItemsReleasing += onItemsReleasing;
			return AsDisposable(() =>
				src.ItemsReleasing -= onItemsReleasing);
		}

		#endregion

		internal static bool IsDesignTime
		{
			get { return DesignTime.IsInDesignMode; }
		}

		[DoNotObfuscate, DoNotPrune]
		internal static IDisposable AsDisposable(Action dispose)
		{
			return Disposable.Create(dispose);
		}

		[DoNotPrune, DoNotObfuscate]
		internal readonly Synced _synced = new Synced();

		bool IsInitializing { get { return _initializing > 0; } }
		int _initializing;
		bool _reattachIsScheduled;

		void ISupportInitialize.BeginInit()
		{
			_initializing++;
		}

		void ISupportInitialize.EndInit()
		{
			// An EndInit without a matching BeginInit throws.
			if (_initializing <= 0)
				throw new InvalidOperationException();
			_initializing--;
			if (!IsInitializing && !IsDesignTime)
			{
				// The flag stops the Control setter from attaching synchronously while the posted
				// reattach is pending.
				_reattachIsScheduled = true;
				_synced.Post(() =>
				{
					_reattachIsScheduled = false;
					ReattachToControl();
				}, false);
			}
		}

		[DoNotObfuscate]
		internal class CollectionViewSource : IControlHandlerSource
		{
			IC1DataSource _dataSource;


			[DoNotObfuscate]
			internal readonly ICollectionView _view;
			public CollectionViewSource(ICollectionView view, IC1DataSource dataSource)
			{
				_view = view;
				_dataSource = dataSource;
			}

			[DoNotObfuscate, DoNotPrune]
			internal Type GetItemType()
			{
				var view = _view as View;
				if (view != null)
					return view.ItemType;

				// The item type comes from View.ItemType, otherwise from the view's sequence
				// element type, otherwise from the first item. It is null for an empty view with
				// no element type.
				var itemType = _view.GetType().GetSequenceElementType();
				if (itemType == null)
					itemType = _view.Cast<object>().Select(x => x.GetType()).FirstOrDefault();
				return itemType;
			}

			public LookupInfo GetLookupInfo(string propertyName)
			{
				var scope = Scope;

				// From Metadata
				{
					// Entity metadata is tried first; when the type is not an entity or lacks the
					// property, the property descriptor's type is used instead.
					var itemType = GetItemType();
					var entity = scope.ClientCache.Database.GetEntityType(itemType);
					if (entity != null && entity.Properties[propertyName] != null)
						return LookupInfo.GetFrom(scope, entity.ClrType, propertyName);
				}

				// From Property
				PropertyDescriptor pd = null;

				if (pd == null)
				{
					var type = GetItemType();
					pd = TypeDescriptor.GetProperties(type)[propertyName];
				}

				if (pd == null)
					return null;
				return LookupInfo.GetFrom(scope, pd.PropertyType);
			}

			public IDisposable AttachControlHandler(object control, BaseControlHandler handler)
			{
				return Disposable.Empty;
			}

			public ICollectionView View
			{
				get { return _view; }
			}

			public ClientScope Scope
			{
				get { return _dataSource.ClientScope; }
			}
		}
	}
}
