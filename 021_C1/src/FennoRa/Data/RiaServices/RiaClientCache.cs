using System;
using System.ComponentModel;
using System.ServiceModel.DomainServices.Client;
using C1.Data;
using C1.Data.ClientDb;
using C1.Data.Transactions;
using C1.LiveLinq.Utils;
using C1;

namespace FennoRa.Data.RiaServices
{
	/// <summary>
	/// <see cref="ClientCacheBase"/> implementation which forwards cache requests to <see cref="DomainContext"/>.
	/// </summary>
	public class RiaClientCache : ClientCacheBase
	{
		/// <summary>
		/// Non-null exactly while the DomainContext is submitting; holds the AcceptingChanges scope
		/// for that submit.
		/// </summary>
		private IDisposable _submittingChanges;

		/// <summary>
		/// Gets the underlying <see cref="DomainContext"/>.
		/// </summary>
		/// <value>The underlying <see cref="DomainContext" />.</value>
		public DomainContext DomainContext { get; private set; }

		internal override object InternalContext
		{
			get { return DomainContext; }
		}

		#region ** ctor, fields
		/// <summary>
		/// Initializes a new instance of the <see cref="RiaClientCache" /> class.
		/// </summary>
		/// <param name="baseContext">The base context.</param>
		public RiaClientCache(DomainContext baseContext)
		{
			Argument.NotNull(baseContext, "context");
			DomainContext = baseContext;

			// Subscribing before reading IsSubmitting ensures no submit transition is missed. If a
			// submit is already running, a no-op placeholder marks it, so its end just clears the
			// field.
			DomainContext.PropertyChanged += OnDomainContextPropertyChanged;
			if (DomainContext.IsSubmitting)
				_submittingChanges = Disposable.Empty;
		}

		/// <summary>
		/// Creates the scope for this client cache.
		/// </summary>
		/// <returns>The created scope.</returns>
		public RiaClientScope CreateScope()
		{
			return new RiaClientScope(this);
		}

		internal override ClientScope CreateScopeCore()
		{
			return CreateScope();
		}

		/// <summary>
		/// Gets default RIA scope for the specified context type.
		/// </summary>
		/// <param name="contextType">Type of the context.</param>
		/// <returns>Developer can use this method to get default client cache. Use <see cref="RegisterContext(System.ServiceModel.DomainServices.Client.DomainContext,System.Type)"/>method to call explicit <see cref="DomainContext"/> constructor.</returns>
		public static RiaClientCache GetDefault(Type contextType)
		{
			return C1RiaDataSourceScope.GetDefault(contextType);
		}

		/// <summary>
		/// You can use this method when calling explicit <see cref="DomainContext"/> constructor.
		/// </summary>
		/// <param name="context">The context for client cache beahvior.</param>
		/// <param name="contextType">Type of the context.</param>
		/// <exception cref="System.ArgumentNullException">context or contextType</exception>
		public static IDisposable RegisterContext(DomainContext context, Type contextType)
		{
			Argument.NotNull(context, "context");
			Argument.NotNull(contextType, "contextType");
			// The context's runtime type must be the registered type or derive from it. For
			// example, a derived context may be registered under its base type.
			if (!contextType.IsAssignableFrom(context.GetType()))
				throw new ArgumentException(EMData.ClientCache_ContextTypeIsNotAssignableFromSpecified.InvariantFormat(contextType, context.GetType()), "context");
			return C1RiaDataSourceScope.RegisterContext(context, contextType);
		}

		/// <summary>
		/// You can use this method when calling explicit <see cref="DomainContext" /> constructor.
		/// </summary>
		/// <param name="context">The context for client cache beahvior.</param>
		/// <exception cref="System.ArgumentNullException">context</exception>
		public static IDisposable RegisterContext(DomainContext context)
		{
			Argument.NotNull(context, "context");
			return RegisterContext(context, context.GetType());
		}

		internal override CacheEviction CreateCacheEviction()
		{
			return new RiaCacheEviction(this);
		}

		internal new RiaDatabase Database
		{
			get { return (RiaDatabase)base.Database; }
		}

		internal override ClientDatabase CreateDatabase()
		{
			var db = new RiaDatabase(DomainContext);
			// One event-args instance is reused for every IsFetchingChanged; the IsLoading
			// property reads Database.IsFetching.
			var propChanged = new PropertyChangedEventArgs("IsLoading");
			db.IsFetchingChanged += () => OnPropertyChanged(propChanged);

			return db;
		}

		#endregion
		#region ** public members
		/// <summary>
		/// Gets a value indicating whether this instance is loading any data.
		/// </summary>
		/// <value><c>true</c> if this instance is loading; otherwise, <c>false</c>.</value>
		/// <seealso cref="C1.Data.ClientCacheBase.IsLoading"/>
		public bool IsLoading
		{
			get { return Database.IsFetching; }
		}
		#endregion

		#region ** implementation

		private void OnDomainContextPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsSubmitting")
			{
				// Repeated IsSubmitting notifications without a real transition are ignored. This
				// avoids opening a second scope or disposing a null one.
				var syncStarted = _submittingChanges != null;
				if (DomainContext.IsSubmitting == syncStarted)
					return;
				if (DomainContext.IsSubmitting)
					_submittingChanges = AcceptingChanges();
				else
				{
					_submittingChanges.Dispose();
					_submittingChanges = null;
				}
			}
		}

		internal override IDisposable SaveChangesCore(Action<Exception> callback)
		{
			var op = DomainContext.SubmitChanges();
			if (callback != null)
				op.Completed += (s, e) => callback(op.Error);
			// Disposing the returned handle cancels the submit only while the operation still
			// allows cancellation.
			return Disposable.Create(() =>
			{
				if (op.CanCancel)
					op.Cancel();
			});
		}

		internal override void RejectChangesCore()
		{
			// The rejection runs inside the same AcceptingChanges scope used during a server
			// submit.
			using (AcceptingChanges())
			{
				DomainContext.RejectChanges();
			}
		}

		internal override ITransactableSource CreateTransactableSource()
		{
			return new RiaTransactionSource(DomainContext.EntityContainer);
		}
		#endregion
	}
}
