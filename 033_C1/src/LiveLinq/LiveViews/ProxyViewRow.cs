/*
 * Wraps a real ViewRow<T> so another row object can stand in for it. Values, editing, deletion,
 * change notifications, equality and ToString are all forwarded to the real row. The proxy's own
 * state mirrors the real row's through a ProxyState that forwards every call to the real state.
 * That ProxyState is rebuilt each time the real row raises StateChanged.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

namespace C1.LiveLinq.LiveViews
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ProxyViewRow<T> : ViewRow<T>, IProxyViewRow
	{
		public readonly ViewRow<T> Real;

		ViewRow IProxyViewRow.Real { get { return Real; } }

		/// <summary>
		/// The base gets default(T) and the real row's owner. Real is set before subscribing and
		/// before the first updateState, because Transition below tests Real for null.
		/// </summary>
		public ProxyViewRow(ViewRow<T> real)
			: base(default(T), real.Owner)
		{
			Real = real;
			Real.StateChanged += updateState;
			updateState(Real, EventArgs.Empty);
		}

		private void updateState(object sender, EventArgs e)
		{
			// Calls base.Transition directly, so the proxy's own state is replaced rather than
			// forwarded back to Real by the override.
			base.Transition(new ProxyState(this, Real._state));
		}

		internal override object ValueInternal
		{
			get { return Real.ValueInternal; }
			set { Real.ValueInternal = value; }
		}

		internal override ViewRow GetUpdateTarget()
		{
			return Real.GetUpdateTarget();
		}

		/// <summary>
		/// A proxy has no source rows of its own to pin.
		/// </summary>
		internal override IEnumerable<ViewRow> SourcesToPin()
		{
			return Enumerable.Empty<ViewRow>();
		}

		internal override object ArgItem1
		{
			get { return Real.ArgItem1; }
		}

		internal override object ArgItem2
		{
			get { return Real.ArgItem2; }
		}

		internal override bool HasSameSourceAs(ViewRow other)
		{
			// When both rows are proxies, the other is unwrapped, so the comparison is made
			// between the two real rows.
			var proxyOther = other as ProxyViewRow<T>;
			if (proxyOther != null)
				other = proxyOther.Real;

			return Real.HasSameSourceAs(other);
		}

		public override void CancelEdit()
		{
			Real.CancelEdit();
		}

		public override void Delete()
		{
			Real.Delete();
		}

		internal override void EditableObjectEndEdit()
		{
			Real.EditableObjectEndEdit();
		}

		internal override void EditableObjectCancelEdit()
		{
			Real.EditableObjectCancelEdit();
		}

		public override void EndEdit()
		{
			Real.EndEdit();
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			// Asks obj whether it equals Real, and the hash is Real's, so a proxy and the row it
			// wraps behave as one key.
			return obj.Equals(Real);
		}

		public override int GetHashCode()
		{
			return Real.GetHashCode();
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			Real.OnPropertyChangedInternal(propertyName);
		}

		public override string ToString()
		{
			return Real.ToString();
		}

		internal override void Transition(State state)
		{
			// While the base constructor runs, Real is still null, so the state is stored on the
			// proxy. After that, states are cloned for Real and applied there.
			if (Real == null)
				base.Transition(state);
			else Real.Transition(state.Clone(Real));
		}

		private class ProxyState : State
		{
			internal readonly State _real;

			public ProxyState(ViewRow row, State real)
				: base(row)
			{
				_real = real;
			}

			public override ViewRowState StateType { get { return _real.StateType; } }

			public override object this[IViewRowProperty property]
			{
				get { return _real[property]; }
				set { _real[property] = value; }
			}

			public override void BeginEdit(bool allowExceptions)
			{
				_real.BeginEdit(allowExceptions);
			}

			public override void EndEdit()
			{
				_real.EndEdit();
			}

			public override void CancelEdit()
			{
				_real.CancelEdit();
			}

			public override State Clone(ViewRow row)
			{
				// Returns the real state's copy for the given row, not a new ProxyState.
				return _real.Clone(row);
			}

			internal override bool CanBeChanged { get { return _real.CanBeChanged; } }

			public override void Delete()
			{
				_real.Delete();
			}

			public override void Dispose()
			{
				_real.Dispose();
			}

			public override bool Equals(object obj)
			{
				return _real.Equals(obj);
			}

			public override int GetHashCode()
			{
				return _real.GetHashCode();
			}

			public override string ToString()
			{
				return _real.ToString();
			}

			public override bool StateEquals(State state)
			{
				// Only another ProxyState can match, and the match is made by comparing the states
				// the two wrap.
				var proxyState = state as ProxyState;
				return proxyState != null && proxyState._real.StateEquals(_real);
			}
		}
	}
}
