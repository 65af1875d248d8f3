using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using C1.Data.DataSource.Loaders;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Utils;

namespace C1.Data.DataSource
{
	/// <summary>
	/// One view of a data source: the base view that the derived class names (such as a query of
	/// the context), with the filters, sort order and paging set here, loaded into the data view
	/// that controls bind to.
	/// </summary>
	public abstract class ClientViewSource : INotifyPropertyChanged, ISupportInitialize, IControlHandlerSource
	{
		private IC1DataSource _dataSourceOwner;
		private View _baseView;
		private IClientViewSourceData _loadedData;
		private IDisposable _loading = Disposable.Empty;
		private int _initDepth;
		private int _pageSize;
		private int _loadSize;

		protected ClientViewSource()
		{
			DataView = new ClientCollectionView(this);
			FilterDescriptors = new ObservableCollection<FilterDescriptor>();
			SortDescriptors = new SortDescriptionCollection();
			AutoLoad = true;
			Culture = CultureInfo.CurrentCulture;
			FilterDescriptors.CollectionChanged += (s, e) => Reload();
			((System.Collections.Specialized.INotifyCollectionChanged)SortDescriptors).CollectionChanged += (s, e) => Reload();
		}

		#region Name

		/// <summary>
		/// The name that identifies the view source in its data source.
		/// </summary>
		public virtual string Name
		{
			get { return string.IsNullOrEmpty(NameOverride) ? GetType().Name : NameOverride; }
		}

		/// <summary>
		/// A name given explicitly, which takes the place of the one the view source derives.
		/// </summary>
		public string NameOverride { get; set; }

		/// <summary>
		/// Whether no other view source of the data source has the same name.
		/// </summary>
		protected bool ValidateName()
		{
			if (DataSourceOwner == null)
				return true;
			return !DataSourceOwner.ViewSources.Cast<ClientViewSource>()
				.Any(vs => vs != this && string.Compare(vs.Name, Name, StringComparison.InvariantCultureIgnoreCase) == 0);
		}

		#endregion

		#region Settings

		public ObservableCollection<FilterDescriptor> FilterDescriptors { get; private set; }

		public FilterDescriptorLogicalOperator FilterOperator { get; set; }

		public SortDescriptionCollection SortDescriptors { get; private set; }

		public CultureInfo Culture { get; set; }

		/// <summary>
		/// Items a page shows; zero shows all items.
		/// </summary>
		public int PageSize
		{
			get { return _pageSize; }
			set
			{
				if (_pageSize == value)
					return;
				_pageSize = value;
				OnPropertyChanged("PageSize");
				Reload();
			}
		}

		/// <summary>
		/// Items loaded at one step; zero loads all at once.
		/// </summary>
		public int LoadSize
		{
			get { return _loadSize; }
			set
			{
				if (_loadSize == value)
					return;
				_loadSize = value;
				OnPropertyChanged("LoadSize");
				if (_loadedData != null)
					_loadedData.SetLoadSize(value);
			}
		}

		public bool AutoLoad { get; set; }

		public bool MoveToFirstOnLoad { get; set; }

		public VirtualModeKind VirtualMode { get; set; }

		#endregion

		internal IC1DataSource DataSourceOwner
		{
			get { return _dataSourceOwner; }
			set
			{
				if (_dataSourceOwner == value)
					return;
				_dataSourceOwner = value;
				UpdateBaseView(false);
			}
		}

		/// <summary>
		/// The view that the view source starts from; null until the data source can give it.
		/// </summary>
		internal abstract View GetBaseView(out ClientViewSourceException error);

		/// <summary>
		/// The type of the items the view source is expected to show before it has a view.
		/// </summary>
		internal virtual Type GetExpectedItemType()
		{
			return _baseView == null ? typeof(object) : _baseView.ItemType;
		}

		/// <summary>
		/// Why the last view could not be made or loaded; null when it could.
		/// </summary>
		public ClientViewSourceException Error { get; private set; }

		internal View BaseView
		{
			get { return _baseView; }
			set
			{
				if (_baseView == value)
					return;
				_loading.Dispose();
				_loading = Disposable.Empty;
				_loadedData = null;
				_baseView = value;
				DataView.Inner = null;
				OnPropertyChanged("BaseView");
			}
		}

		/// <summary>
		/// Gets the base view again from the derived class; with AutoLoad it is loaded.
		/// </summary>
		internal void UpdateBaseView(bool force)
		{
			if (IsInitializing && !force)
				return;
			ClientViewSourceException error;
			var view = GetBaseView(out error);
			Error = error;
			BaseView = view;
			if (view != null && AutoLoad)
				Load();
		}

		public ClientCollectionView DataView { get; private set; }

		public bool IsDataLoaded
		{
			get { return _loadedData != null; }
		}

		public event EventHandler<ClientViewLoadedEventArgs> Loaded;

		public void Load()
		{
			Load(false);
		}

		internal void Refresh(bool isExplicit)
		{
			Load(isExplicit);
		}

		private void Reload()
		{
			if (_loadedData != null)
				Load(false);
		}

		private static readonly System.Reflection.MethodInfo _loadMethod = typeof(ClientViewSource).GetMethod("LoadLateBound", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

		private void Load(bool ignoreCache)
		{
			if (_baseView == null)
			{
				Error = new ClientViewSourceException(EMData.ClientViewSource_NoBaseView);
				return;
			}
			_loadMethod.MakeGenericMethod(_baseView.ItemType).Invoke(this, new object[] { ignoreCache });
		}

		/// <summary>
		/// Reached by name through reflection with the item type of the base view.
		/// </summary>
		[SmartAssembly.Attributes.DoNotPrune, SmartAssembly.Attributes.DoNotObfuscate]
		private void LoadLateBound<T>(bool ignoreCache)
		{
			var baseView = _baseView as ClientView<T>;
			if (baseView == null)
			{
				Error = new ClientViewSourceException(EMData.ClientViewSource_BaseViewMustBeClientView);
				return;
			}
			_loading.Dispose();
			var parameters = new ClientViewSourceLoader.Parameters
			{
				Cache = baseView.RootOp.Table,
				FilterDescriptors = FilterDescriptors,
				FilterOperator = FilterOperator,
				SortDescriptions = SortDescriptors,
				Culture = Culture,
				PageSize = PageSize,
				LoadSize = LoadSize,
				MoveToFirstOnLoad = MoveToFirstOnLoad,
				IgnoreCache = ignoreCache
			};
			ClientViewSourceLoader loader = VirtualMode == VirtualModeKind.None
				? (ClientViewSourceLoader)new ClientViewLoader()
				: new VirtualViewLoader(VirtualMode == VirtualModeKind.Unmanaged);
			ClientView<T> view;
			ClientViewSourceException error;
			_loading = loader.LoadCore(baseView, parameters,
				data =>
				{
					_loadedData = data;
					DataView.Inner = data.Items;
					OnPropertyChanged("IsDataLoaded");
				},
				e =>
				{
					var handler = Loaded;
					if (handler != null)
						handler(this, e);
				},
				out view, out error);
			Error = error;
		}

		#region Virtual mode

		private IVirtualData VirtualData
		{
			get
			{
				var data = _loadedData as IVirtualData;
				if (data == null)
					throw new InvalidOperationException(EMData.ClientViewSource_OnlyInVirtualMode);
				return data;
			}
		}

		/// <summary>
		/// Loads the items from start on into a view in virtual mode.
		/// </summary>
		public void LoadRange(int start, int length)
		{
			VirtualData.LoadRange(start, length);
		}

		public event Action<ItemsReleasingEventArgs> ItemsReleasing
		{
			add { VirtualData.ItemsReleasing += value; }
			remove { VirtualData.ItemsReleasing -= value; }
		}

		#endregion

		#region ISupportInitialize

		private bool IsInitializing
		{
			get { return _initDepth > 0 || (DataSourceOwner != null && DataSourceOwner.BeginInitDepth > 0); }
		}

		public void BeginInit()
		{
			_initDepth++;
		}

		public void EndInit()
		{
			if (_initDepth > 0 && --_initDepth == 0)
				UpdateBaseView(false);
		}

		#endregion

		#region IControlHandlerSource

		ClientScope IControlHandlerSource.Scope
		{
			get { return DataSourceOwner == null ? null : DataSourceOwner.ClientScope; }
		}

		LookupInfo IControlHandlerSource.GetLookupInfo(string propertyName)
		{
			var source = _loadedData == null ? null : _loadedData.Items as IControlHandlerSource;
			return source == null ? null : source.GetLookupInfo(propertyName);
		}

		IDisposable IControlHandlerSource.AttachControlHandler(object control, BaseControlHandler handler)
		{
			var source = _loadedData == null ? null : _loadedData.Items as IControlHandlerSource;
			return source == null ? Disposable.Empty : source.AttachControlHandler(control, handler);
		}

		ICollectionView IControlHandlerSource.View
		{
			get { return DataView; }
		}

		#endregion

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
