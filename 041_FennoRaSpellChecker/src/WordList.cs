/*
 * Keeps a list of unique words, keyed by each string's hash code, for a spell checker that owns
 * it. Every add, every remove and every clear of a non-empty list calls RefreshAllMonitors(true)
 * on that checker. Replacing an item in place is refused.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace FennoRa.SpellChecker
{
    /// <summary>
    /// Represents a collection of "correctly" spelled words used as a building block for composite spell-checking dictionaries.
    /// </summary>
    public class WordList : KeyedCollection<int, string>
    {
        private C1SpellChecker _spell;

        internal WordList(C1SpellChecker spell)
        {
            _spell = spell;
        }

        // ** implementation
        
        protected override void ClearItems()
        {
            // Clearing an empty list does nothing, so it triggers no refresh.
            if (Count > 0)
            {
                base.ClearItems();
                OnListChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
        
        protected override void InsertItem(int index, string item)
        {
            // Contains(string) here is the value search from Collection, so adding a word that is
            // already present is silently ignored and raises no refresh.
            if (!Contains(item))
            {
                base.InsertItem(index, item);
                OnListChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
            }
        }
        
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnListChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, null, index));
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void SetItem(int index, string item)
        {
            // Because index assignment is blocked, words can only be added or removed, and each of
            // those changes refreshes.
            throw new System.NotSupportedException("Cannot change items in the list.");
        }
        
        protected override int GetKeyForItem(string item)
        {
            return item.GetHashCode();
        }

        private void OnListChanged(NotifyCollectionChangedEventArgs e)
        {
            // A list built with a null owner changes without refreshing anything.
            if (_spell != null)
            {
                _spell.RefreshAllMonitors(true);
            }
        }
    }

    /// <summary>
    /// Represents a dictionary of unique words used as a building block for composite spell-checking dictionaries.
    /// </summary>
    public class WordDictionary : Dictionary<string, string>
    {
    }
}
