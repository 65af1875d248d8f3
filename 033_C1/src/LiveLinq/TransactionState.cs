/*
 * Transaction states: open, committing, committed, rolling back and rolled back.
 */
namespace C1.LiveLinq
{
	public enum TransactionState
	{
		Open,
		Committing,
		Committed,
		RollingBack,
		RolledBack
	}
}
