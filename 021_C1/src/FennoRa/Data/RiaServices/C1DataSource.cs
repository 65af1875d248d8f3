using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel.DomainServices.Client;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using C1.Data;
using C1.Data.DataSource;
using C1.Data.Util;

namespace FennoRa.Data.RiaServices
{
	/// <summary>
	/// Provides a data services for using with user interface controls. Wraps <see cref="LiveLinq.LiveViews.View"/> as a collection to be a source for controls.
	/// </summary>
	[ContentProperty("ViewSources")]
	public class C1DataSource : Control, IC1DataSource, ISupportInitialize, INotifyPropertyChanged
	{
		/// <summary>
		/// Every IC1DataSource member, load, save and refresh call is forwarded to this scope.
		/// </summary>
		C1DataSourceScope _dsScope;
		RiaViewSourceCollection _viewSources;

		#region ** ctor, fields

		/// <summary>
		/// Initializes a new instance of the <see cref="C1DataSource"/> class.
		/// </summary>
		public C1DataSource()
		{
			_dsScope = new C1RiaDataSourceScope(this);
			_viewSources = new RiaViewSourceCollection();
			// Subscribing in the constructor means view sources declared as XAML content are
			// attached as they are added.
			_viewSources.CollectionChanged += ViewSources_CollectionChanged;
		}

		void ViewSources_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Every item is re-parented on any change, not only the added ones; reassigning an
			// existing owner is expected to be harmless.
			foreach (var vs in ViewSources)
				vs.DataSourceOwner = this;
			// A null property name signals that all properties changed, so bindings through the
			// indexers re-read their views.
			_propChanged(this, new PropertyChangedEventArgs(null));
		}
		#endregion

		#region ** IC1DataSource

		C1DataSourceScope IC1DataSource.DataSourceScope
		{
			get { return _dsScope; }
		}

		int IC1DataSource.BeginInitDepth
		{
			get { return _dsScope.BeginInitDepth; }
		}

		System.Collections.IEnumerable IC1DataSource.ViewSources
		{
			get { return ViewSources; }
		}

		/// <summary>
		/// Only the typed ViewSources collection is supported; this member always throws.
		/// </summary>
		System.Collections.IEnumerable IC1DataSource.ViewSourceCollection
		{
			get { throw new NotSupportedException(); }
		}

		Type IC1DataSource.ContextType
		{
			get { return _dsScope.ObjectContextType; }
		}

		ClientScope IC1DataSource.ClientScope
		{
			get { return _dsScope.ClientScope; }
		}

		void IC1DataSource.InitFromPropertyBag()
		{
		}

		bool IC1DataSource.SingleElementDesignData
		{
			get { return false; }
		}
		#endregion

		#region ** ISupportInitialize

		void ISupportInitialize.BeginInit()
		{
			_dsScope.BeginInit();
		}

		void ISupportInitialize.EndInit()
		{
			_dsScope.EndInit();
		}
		#endregion

		/// <summary>
		/// Gets the <see cref="ClientCollectionView"/> at the specified name.
		/// </summary>
		/// <value>
		/// The <see cref="ClientCollectionView"/> if exists or null.
		/// </value>
		/// <param name="name"></param>
		/// <returns></returns>
		public ClientCollectionView this[string name]
		{
			// The name lookup is case-insensitive, as in RiaViewSourceCollection.
			get { return ViewSources[name].DataView; }
		}

		/// <summary>
		/// Gets the <see cref="ClientCollectionView"/> at the specified index.
		/// </summary>
		/// <value>
		/// The <see cref="ClientCollectionView"/> if exists or null.
		/// </value>
		/// <param name="index"></param>
		/// <returns></returns>
		public ClientCollectionView this[int index]
		{
			get { return ViewSources[index].DataView; }
		}

		#region ** properties

		/// <summary>
		/// Gets the ViewSources in this DataSource.
		/// </summary>
		[Category("Common")]
		public RiaViewSourceCollection ViewSources
		{
			get
			{
				return _viewSources;
			}
		}

		/// <summary>
		/// Gets client scope for this <see cref="C1DataSource"/> component.
		/// </summary>
		public RiaClientScope ClientScope
		{
			get { return _dsScope.ClientScope as RiaClientScope; }
		}

		/// <summary>
		/// Gets or sets the client cache for this <see cref="C1DataSource"/> component.
		/// </summary>
		/// <value>
		/// The client cache.
		/// </value>
		[DefaultValue(null)]
		public RiaClientCache ClientCache
		{
			get { return _dsScope.ClientCache as RiaClientCache; }
			set { _dsScope.ClientCache = value; }
		}

		/// <summary>
		/// Gets or sets the type of the domain context associated with this collection.
		/// </summary>
		/// <value>
		/// The type of the domain context.
		/// </value>
		[DefaultValue(null)]
		internal Type DomainContextType
		{
			get { return _dsScope.ObjectContextType; }
			set { _dsScope.ObjectContextType = value; }
		}

		/// <summary>
		/// Gets or sets a string specifying the name of the context type.
		/// </summary>
		[Category("Common")]
		[DefaultValue("")]
		public string DomainContextTypeName
		{
			get { return _dsScope.ObjectContextTypeName; }
			set { _dsScope.ObjectContextTypeName = value; }
		}

		/// <summary>
		/// Gets domain context object used in scope of this <see cref="C1DataSource"/>.
		/// </summary>
		/// <value>
		/// The domain context object used is this C1DataSource scope. Or null.
		/// </value>
		[DefaultValue(null)]
		public DomainContext DomainContext
		{
			// Null until the scope has resolved a context from DomainContextType or
			// DomainContextTypeName.
			get { return _dsScope.ObjectContext as DomainContext; }
		}
		#endregion

		#region ** methods

		/// <summary>
		/// Saves changes for all databinding in this DataSource.
		/// </summary>
		public void SaveChanges()
		{
			_dsScope.SaveChanges();
		}

		/// <summary>
		/// Occurs before changes to edited data are written to the data source.
		/// </summary>
		public event EventHandler<CancelEventArgs> SavingChanges
		{
			add { _dsScope.SavingChanges += value; }
			remove { _dsScope.SavingChanges -= value; }
		}

		/// <summary>
		/// Occurs after updated data is written to the data source.
		/// </summary>
		public event EventHandler<SavedChangesEventArgs> SavedChanges
		{
			add { _dsScope.SavedChanges += value; }
			remove { _dsScope.SavedChanges -= value; }
			
		}

		/// <summary>
		/// Rejects changes for all databinding in this DataSource.
		/// </summary>
		public void RejectChanges()
		{
			_dsScope.RejectChanges();
		}

		/// <summary>
		/// Loads collections in all <see cref="RiaViewSource"/> in this scope.
		/// </summary>
		public void Load()
		{
			_dsScope.Load();
		}

		/// <summary>
		/// Refreshes all <see cref="RiaViewSource"/> collections.
		/// </summary>
		public void Refresh()
		{
			// Refreshes every view source in the scope, not just one.
			_dsScope.Refresh(true);
		}

		/// <summary>
		/// Gets or sets the interval between automatic Refresh operations.
		/// </summary>
		/// <value>The refresh interval. The default value is <see cref="TimeSpan.Zero"/>.</value>
		[DefaultValue(typeof(TimeSpan), "00:00:00")]
		[Description("Gets or sets the interval between automatic Refresh operations.")]
		[Category("Common")]
		public TimeSpan RefreshInterval 
		{
			get { return _dsScope.RefreshInterval; }
			set { _dsScope.RefreshInterval = value; }
		}

		#endregion

		#region ** implementation

		#region ** INotifyPropertyChanged
		/// <summary>
		/// Starting with an empty delegate lets _propChanged be invoked without a null check.
		/// </summary>
		private PropertyChangedEventHandler _propChanged = delegate { };
		event PropertyChangedEventHandler PropertyChanged
		{
			add { _propChanged += value; }
			remove { _propChanged -= value; }
		}

		/// <summary>
		/// The interface event is implemented explicitly and forwards to the private event, which
		/// stores handlers in _propChanged.
		/// </summary>
		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add
			{
				PropertyChanged += value;
			}
			remove
			{
				PropertyChanged -= value;
			}
		}
		#endregion
		#endregion

		#region ** ControlHandler

		/// <summary>
		/// Identifies the <see cref = "C1DataSource.ControlHandler"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ControlHandlerProperty =
			DependencyProperty.RegisterAttached(
				"ControlHandler",
				typeof(ControlHandler),
				typeof(C1DataSource),
				new PropertyMetadata(OnHandlerPropertyChanged)
		);

		/// <summary>
		/// Sets the control handler.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <param name="handler">The handler.</param>
		public static void SetControlHandler(DependencyObject control, BaseControlHandler handler)
		{
			control.SetValue(ControlHandlerProperty, handler);
		}

		/// <summary>
		/// Gets the control handler.
		/// </summary>
		/// <param name="control">The control.</param>
		/// <returns></returns>
		public static BaseControlHandler GetControlHandler(DependencyObject control)
		{
			return (BaseControlHandler)control.GetValue(ControlHandlerProperty);
		}

		private static void OnHandlerPropertyChanged(DependencyObject control, DependencyPropertyChangedEventArgs e)
		{
			// Handlers are not attached in the designer, so design-time controls never bind
			// through them.
			if (DesignTime.IsInDesignMode)
				return;
			// The old handler is detached first: its control is cleared and its source dropped, so
			// it stops driving this control before the new one is attached.
			if (e.OldValue != null)
			{
				var oldHander = (BaseControlHandler)e.OldValue;
				oldHander.Control = null;
				oldHander.TakeSourceFrom(null);
			}
			if (e.NewValue != null)
			{
				var newHandler = (BaseControlHandler)e.NewValue;
				newHandler.Control = control;
			}
		}
		#endregion
	}
}
