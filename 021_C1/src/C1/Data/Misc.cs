using System;

namespace C1.Data
{
	internal static class Misc
	{
		/// <summary>
		/// The number of pages of pageSize items that totalCount items fill; an unknown (negative)
		/// total or a page size of zero gives none.
		/// </summary>
		public static int CalcPageCount(int totalCount, int pageSize)
		{
			if (totalCount <= 0 || pageSize <= 0)
				return 0;
			return (totalCount + pageSize - 1) / pageSize;
		}

		public static bool IsNotNull(this object value)
		{
			return value != null;
		}
	}

	/// <summary>
	/// Whether the code runs in a designer rather than in an application.
	/// </summary>
	internal static class DesignTime
	{
		public static bool IsInDesignMode
		{
			get { return System.ComponentModel.DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()); }
		}
	}

	/// <summary>
	/// The order of the items of a remote query by one key: its selector, as an expression and
	/// compiled, and its direction.
	/// </summary>
	internal class OrderKey<T, TKey> : C1.LiveLinq.IKeyComponent<T>
	{
		private readonly C1.LiveLinq.Expressions.Function<T, TKey> _selector;

		public OrderKey(C1.LiveLinq.Expressions.Function<T, TKey> keySelector, bool ascending)
		{
			_selector = keySelector;
			Ascending = ascending;
		}

		public System.Linq.Expressions.Expression<Func<T, TKey>> KeySelector
		{
			get { return _selector.Expression; }
		}

		public bool Ascending { get; private set; }

		public C1.LiveLinq.Order Order
		{
			get { return Ascending ? C1.LiveLinq.Order.Ascending : C1.LiveLinq.Order.Descending; }
		}

		System.Linq.Expressions.LambdaExpression C1.LiveLinq.IKeyComponent.KeySelector
		{
			get { return KeySelector; }
		}

		/// <summary>
		/// A key of the same kind with the other selector and order.
		/// </summary>
		public C1.LiveLinq.IKeyComponent Clone(System.Linq.Expressions.LambdaExpression keySelector, C1.LiveLinq.Order order)
		{
			return (C1.LiveLinq.IKeyComponent)Activator.CreateInstance(GetType(), keySelector, order != C1.LiveLinq.Order.Descending);
		}

		public object ToOrderKey()
		{
			return this;
		}

		public System.Linq.IOrderedEnumerable<T> OrderBy(System.Collections.Generic.IEnumerable<T> source)
		{
			return Ascending ? System.Linq.Enumerable.OrderBy(source, _selector.AsDelegate()) : System.Linq.Enumerable.OrderByDescending(source, _selector.AsDelegate());
		}

		public System.Linq.IOrderedEnumerable<T> ThenBy(System.Linq.IOrderedEnumerable<T> source)
		{
			return Ascending ? System.Linq.Enumerable.ThenBy(source, _selector.AsDelegate()) : System.Linq.Enumerable.ThenByDescending(source, _selector.AsDelegate());
		}

		public System.Collections.Generic.IComparer<T> CreateComparer(System.Globalization.CultureInfo locale)
		{
			return C1.LiveLinq.Comparers.ComparerExtensions.CreateItemComparer(_selector.AsDelegate(), Ascending, locale);
		}
	}

	/// <summary>
	/// A set that tells its listeners which items were added and removed.
	/// </summary>
	public interface IObservableSet<T> : System.Collections.Generic.ISet<T>, C1.LiveLinq.IObservableSource<T>
	{
	}

	/// <summary>
	/// Tells how a load of a client view ended.
	/// </summary>
	public class ClientViewLoadedEventArgs : EventArgs
	{
		internal ClientViewLoadedEventArgs(Exception error, bool isCanceled, System.Collections.Generic.IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> validationErrors)
		{
			Error = error;
			IsCanceled = isCanceled;
			ValidationErrors = validationErrors;
		}

		internal static ClientViewLoadedEventArgs FromQueryResult<T>(IQueryResult<T> result)
		{
			return new ClientViewLoadedEventArgs(result.Error, result.State == QueryResultState.Canceled, result.ValidationErrors);
		}

		public Exception Error { get; private set; }

		public bool HasError
		{
			get { return Error != null; }
		}

		public bool IsCanceled { get; private set; }

		public System.Collections.Generic.IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> ValidationErrors { get; private set; }
	}
}
