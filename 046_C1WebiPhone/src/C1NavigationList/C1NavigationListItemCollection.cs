namespace C1.Web.iPhone.C1NavigationList
{
	using System;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.UI;
	using System.Text;

	/// <summary>
	/// Represents a collection of <see cref="C1NavigationListItem"/> objects stored in a <see cref="C1NavigationList"/>.
	/// </summary>
	public class C1NavigationListItemCollection :
		C1ObservableItemCollection<IC1NavigationListItemCollectionOwner, C1NavigationListItem>,
		IJsonEmptiable, IStateManager
	{
		#region ** fields
		/// <summary>
		/// This is set by TrackViewState and never reset here. Changes made before tracking starts
		/// are logged but not written to view state unless ClearState marks them.
		/// </summary>
		private bool _trackingViewState = false;
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">An IC1NavigationListItemCollectionOwner that represents the owner of this C1NavigationListItemCollection.</param>
		public C1NavigationListItemCollection(IC1NavigationListItemCollectionOwner owner)
			: base(owner)
		{
			if (owner == null)
			{
				// The collection sets this owner on every inserted item, so it cannot be null.
				throw new HttpException("owner parameter for C1NavigationListItemCollection can not be null");
			}
		}

		#region ** override

		/// <summary>
		/// Clears the collection of all its items.
		/// </summary>
		public void Clear()
		{
			ClearItems();
			// Clearing is logged so the same clear can be replayed when view state is loaded after
			// a postback.
			LogAction();
		}

		/// <summary>
		/// Adds a new C1NavigationListItem to the end of the collection.
		/// </summary>
		/// <param name="child">The C1NavigationListItem to add.</param>
		public void Add(C1NavigationListItem child)
		{
			// A null child is ignored here, unlike Insert, which would fail on it.
			if (child != null)
				Insert(Count, child);
		}

		/// <summary>
		/// Insert an item at specify place to the end of the collection.
		/// </summary>
		/// <param name="index">The index of</param>
		/// <param name="child">The C1NavigationListItem to add.</param>
		public void AddAt(int index, C1NavigationListItem child)
		{
			this.Insert(index, child);
		}

		/// <summary>
		/// Insert an item at specify place to the end of the collection.
		/// </summary>
		/// <param name="index">the index specify the place where child item should be add in</param>
		/// <param name="child">the item need be add to collection</param>
		public void Insert(int index, C1NavigationListItem child)
		{
			child.SetOwner(Owner);
			if (Count == 0)
			{
				// On an empty collection any index is forced to 0, and the log records 0, so
				// replaying the log inserts at the same place.
				index = 0;
				InsertItem(0, child);
			}
			else
			{
				InsertItem(index, child);
			}

			// The log records the item's type name, which is what lets LoadViewState rebuild an
			// item of the right type.
			LogAction(index, child);
		}

		/// <summary>
		/// Removes the specified child item from the collection.
		/// </summary>
		/// <param name="child">The C1NavigationListItem to remove.</param>
		public void Remove(C1NavigationListItem child)
		{
			RemoveAt(IndexOf(child));
		}

		/// <summary>
		/// Removes the item at the specified index from the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		public void RemoveAt(int index)
		{
			C1NavigationListItem item = this[index];
			// The item is taken before removal so it can also be detached from its parent control
			// afterwards. A missing child gives IndexOf -1, and then the indexer throws before
			// anything is removed.
			RemoveItem(index);
			LogAction(index);
			// Detaching from the control tree is best effort; any exception is swallowed, so the
			// collection change and its log entry stand either way.
			try
			{
				if (item.Parent != null)
				{
					if (item.Parent.Controls != null)
					{
						if (item.Parent.Controls.Contains(item))
						{
							item.Parent.Controls.Remove(item);
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

        /// <summary>
        /// Determines whether the collection is empty.
        /// </summary>
        public bool IsEmpty {
            get {
                return Count <= 0;
            }
        }

		#region IStateManager Members & related stuffs

		/// <summary>
		/// Serializes the internal state of a C1NavigationListItemCollection object (and child items).
		/// </summary>
		/// <returns></returns>
		public object SaveViewState()
		{
			// Slot 0 holds the action log and slots 1..Count hold each item's own state. The
			// layout matters because LoadViewState reads it back the same way.
			object[] os = new object[Count + 1];
			bool hasState = false;
			if (_logs != null && _logs.Count > 0)
			{
				StringBuilder sb = new StringBuilder();
				int count = 0;
				for (int i = 0; i < _logs.Count; i++)
				{
					LogEntry la = _logs[i];
					if (la.IsTrackingViewState)
					{
						// Each entry is written as "action:index:typeName" and entries are joined
						// by commas; for example "0:0:C1NavigationListLinkItem,1:2:" is an add at
						// 0 followed by a remove at 2.
						sb.Append((int)la.ActionType);
						sb.Append(":");
						sb.Append(la.Index);
						sb.Append(":");
						sb.Append(la.Arg);
						// The comma test uses the position in the whole log, so if later entries
						// are skipped a trailing comma can remain.
						if (i < _logs.Count - 1)
							sb.Append(",");
						count++;
					}
				}

				if (count > 0)
				{
					os[0] = sb.ToString();
					hasState = true;
				}
			}

			for (int i = 0; i < this.Count; i++)
			{
				os[i + 1] = ((IStateManager)this[i]).SaveViewState();
				if (os[i + 1] != null)
					hasState = true;
			}
			// Returning null when nothing changed keeps the collection out of view state.
			if (!hasState)
				return null;
			return os;
		}

		/// <summary>
		/// Restores data from the view state to the C1NavigationListItemCollection object.
		/// </summary>
		/// <param name="state">The object that contains the saved view state for the C1NavigationListItemCollection object.</param>
		public void LoadViewState(object state)
		{
			object[] os = (object[])state;
			if (os != null)
			{
				if (os[0] != null)
				{
					string log = (string)os[0];
					// Replaying the log calls AddAt, RemoveAt and Clear, which log again, so the
					// restored log carries the same changes into the next save.
					foreach (string s in log.Split(','))
					{
						string[] ss = s.Split(':');
						LogActionType actionType = (LogActionType)int.Parse(ss[0],
											System.Globalization.CultureInfo.InvariantCulture);
						int index = int.Parse(ss[1],
											System.Globalization.CultureInfo.InvariantCulture);
						switch (actionType)
						{
							case LogActionType.Add:
								this.AddAt(index, C1NavigationList.GetItemInstanceByTypeString(ss[2]));
								break;
							case LogActionType.Remove:
								this.RemoveAt(index);
								break;
							case LogActionType.Clear:
								this.Clear();
								break;
						}
					}
				}
                // Item states are applied by position after the log replay, so the rebuilt items
                // must line up with the saved order.
                for (int i = 0; i < os.Length - 1; i++)
                {
                    if (os[i + 1] != null && this[i] != null)
						((IStateManager)this[i]).LoadViewState(os[i + 1]);
                }
			}
		}

		/// <summary>
		/// Tracks view-state changes to the C1NavigationListItemCollection object.
		/// </summary>
		public void TrackViewState()
		{
			_trackingViewState = true;
			for (int i = 0; i < this.Count; i++)
				((IStateManager)this[i]).TrackViewState();
		}

		/// <summary>
		/// Gets a value indicating whether a C1NavigationListItemCollection object is tracking its view state changes.
		/// </summary>
		public bool IsTrackingViewState
		{
			get
			{
				return _trackingViewState;
			}
		}

		internal void ClearState()
		{
			// Marks every logged change as saveable, including changes made before tracking began,
			// and does the same for each child item.
			foreach (LogEntry log in _Logs)
			{
				log.IsTrackingViewState = true;
			}
			for (int i = 0; i < Count; i++)
			{
				this[i].ReloadStateFromViewItemAfterCallback();
			}
		}

		private List<LogEntry> _logs;
		private List<LogEntry> _Logs
		{
			get
			{
				if (_logs == null)
					_logs = new List<LogEntry>();
				return _logs;
			}
		}


		private void LogAction()
		{
			// Once tracking, a clear discards earlier entries because replay begins from empty
			// anyway. Before tracking they are kept.
			if (_trackingViewState)
				_Logs.Clear();
			_Logs.Add(new LogEntry(LogActionType.Clear, "", 0, _trackingViewState));
		}

		private void LogAction(int index, C1NavigationListItem item)
		{
			if (_trackingViewState)
			{
				((IStateManager)item).TrackViewState();
				item.ReloadStateFromViewItemAfterCallback();
			}
			_Logs.Add(new LogEntry(LogActionType.Add,
									Common.GetC1WebiPhoneControlType(item).Name,
									index, _trackingViewState));
		}

		private void LogAction(int index)
		{
			_Logs.Add(new LogEntry(LogActionType.Remove, "", index, _trackingViewState));
		}

		/// <summary>
		/// One recorded change to the collection. IsTrackingViewState decides whether SaveViewState
		/// writes the entry.
		/// </summary>
		private class LogEntry
		{
			private int _index;
			private bool _isTrackingViewState;
			private LogActionType _actionType;
			private string _arg;

			public LogEntry(LogActionType actionType, string arg, int index, bool isTrackingViewState)
			{
				_actionType = actionType;
				_index = index;
				_isTrackingViewState = isTrackingViewState;
				_arg = arg;
			}

			public int Index
			{
				get
				{
					return _index;
				}
			}

			public bool IsTrackingViewState
			{
				get
				{
					return _isTrackingViewState;
				}
				set
				{
					_isTrackingViewState = value;
				}
			}

			public LogActionType ActionType
			{
				get
				{
					return _actionType;
				}
			}

			public string Arg
			{
				get
				{
					return _arg;
				}
			}
		}

		private enum LogActionType
		{
			/// <summary>
			/// These numbers are written into view state, so changing them breaks replay of state
			/// saved earlier.
			/// </summary>
			Add = 0,
			Remove = 1,
			Clear = 2,
		}

		#endregion
		#endregion
	}
}
