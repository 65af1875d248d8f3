/*
 * Disposable transaction with state, scoping, commit, rollback and a change check.
 */
using System;

namespace C1.LiveLinq
{
	public interface ITransaction : IDisposable
	{
		TransactionState State
		{ get; }

		IDisposable Scope();

		void Commit();

		void Rollback();

		bool HasChanges
		{ get; }
	}
}
