/*
 * Helpers that merge several transactions into one scope and wrap actions so that they run inside
 * a transaction scope.
 */
using System;
using System.Collections.Generic;
using C1.LiveLinq.Utils;

namespace C1.LiveLinq {
	class TransactionUtil {
		internal static ITransaction CombineScope(IEnumerable<ITransaction> transactions) {
			return new CombinedTransactionScope (transactions);
		}

		/// <summary>
		/// A null action gives null rather than a wrapper. The scope is opened each time the
		/// wrapper runs, not when it is created, and the using block closes it even when the action
		/// throws.
		/// </summary>
		internal static Action Wrap (Action action, ITransaction scope) {
			if (action == null) {
				return null;
			} else {
				return () => {
					using (scope.Scope ()) {
						action ();
					}
				};
			}
		}

		class CombinedTransactionScope : ITransaction {
			private readonly IEnumerable<ITransaction> _transactions;

			public CombinedTransactionScope(IEnumerable<ITransaction> transactions) {
				_transactions = transactions;
			}

			/// <summary>
			/// The transactions are enumerated again on every call. Scopes open in enumeration
			/// order, null scopes are skipped, and the returned disposable closes them in that same
			/// order.
			/// </summary>
			public IDisposable Scope() {
				var scopes = new List<IDisposable>();

				foreach(var transaction in _transactions) {
					var scope = transaction.Scope();
					if (scope != null) scopes.Add(scope);
				}

				return Disposable.Create(() => {
					foreach (var scope in scopes)
						scope.Dispose();
				});
			}

			/// <summary>
			/// Only Scope is supported, so the combined object cannot be committed or rolled back.
			/// Because Dispose also throws, it must not be placed in a using block.
			/// </summary>
			public TransactionState State { get { throw new NotSupportedException(); } }
			public void Commit() { throw new NotSupportedException(); }
			public void Rollback() { throw new NotSupportedException(); }
			public void Dispose() { throw new NotSupportedException(); }
			public bool HasChanges { get { throw new NotSupportedException(); } }
		}
	}
}
