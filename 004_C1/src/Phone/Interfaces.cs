using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Provides arithmetic operations over a value type.
    /// </summary>
    internal interface IAggregator<T>
    {
        /// <summary>
        /// This lets generic code add and compare values of T, because a C# type parameter cannot
        /// use the + or &lt; operators directly.
        /// </summary>
        T Zero();
        T Sum(T left, T right);
        int Compare(T x, T y);
    }

    /// <summary>
    /// Represents a range of characters.
    /// </summary>
    public interface ICharRange
    {
        /// <summary>
        /// Start of the range.
        /// </summary>
        int Start { get; }

        /// <summary>
        /// Length of the range.
        /// </summary>
        int Length { get; }
    }

#if !FENNORA
    /// <summary>
    /// Owner of a group of looping lists.
    /// </summary>
    public interface ILoopingListGroupOwner
    {
        /// <summary>
        /// Lists in the group.
        /// </summary>
        IList<C1LoopingList> Group { get; }
    }
#endif

    /// <summary>
    /// Represents an ordered set.
    /// </summary>
    public interface IOrderedSet<T> : ICollection<T>, IEnumerable<T>, IEnumerable
    {
        /// <summary>
        /// Gets the item at the specified index.
        /// </summary>
        T this[int index] { get; }

        /// <summary>
        /// Adds a range of items.
        /// </summary>
        void AddRange(T from, T to);

        /// <summary>
        /// Removes a range of items.
        /// </summary>
        bool RemoveRange(T from, T to);
    }

    /// <summary>
    /// Represents a spell checker.
    /// </summary>
    public interface ISpellChecker
    {
        /// <summary>
        /// Checks the text and returns the misspelled ranges.
        /// </summary>
        IEnumerable<ICharRange> CheckText(string text);

        /// <summary>
        /// Gets suggestions for a word.
        /// </summary>
        IEnumerable<string> GetSuggestions(string word, int maxSuggestions);

        /// <summary>
        /// Shows the suggestions menu.
        /// </summary>
        void ShowSuggestionsMenu(object editor, Point position, string word, Action<string> correctCallback);

        /// <summary>
        /// Checks a control asynchronously.
        /// </summary>
        void CheckControlAsync(object editor);

        /// <summary>
        /// Words to ignore.
        /// </summary>
        ICollection<string> IgnoreList { get; }

        /// <summary>
        /// User dictionary words.
        /// </summary>
        ICollection<string> UserDictionary { get; }

        /// <summary>
        /// Whether the spell checker is enabled.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Occurs when the dictionary changes.
        /// </summary>
        event EventHandler DictionaryChanged;
    }

    /// <summary>
    /// Pairs an index with an offset.
    /// </summary>
    internal struct IndexOffset<T>
    {
        /// <summary>
        /// This is a struct with public fields, so each copy is independent. Changing a copied
        /// value leaves the original unchanged.
        /// </summary>
        public int Index;
        public T Offset;
    }

    /// <summary>
    /// Represents the masked text changed handler.
    /// </summary>
    /// <param name="sender">event sender</param>
    /// <param name="e">event args</param>
    public delegate void MaskedTextChangedEventHandler(object sender, MaskedTextChangedEventArgs e);
}
