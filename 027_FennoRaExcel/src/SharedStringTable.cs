using System.Collections.Generic;

#if PHONE
namespace C1.Phone.Excel
#else
namespace FennoRa.Excel
#endif
{
  /// <summary>
  /// This keeps distinct strings in insertion order with an index lookup. _total counts every Add,
  /// duplicates included.
  /// </summary>
  internal class SharedStringTable
  {
    // The "cx" attribute counts usage (ocassionally) not only of the strings that
    // are in the shared string table, but of all strings. Hence the need for a
    // separate counter that is independent of the distinct strings list.
    internal int _total;           // total count of shared strings.
    private Dictionary<string, int> _ht;  // hashtable (string,index)
    private List<string> _list;           // list of strings.
    private C1XLBook _book;

    private SharedStringTable()
    {
      _ht = new Dictionary<string, int>();
      _list = new List<string>();
      _total = 0;
    }

    public SharedStringTable(C1XLBook book) : this()
    {
      _book = book;
    }

    // ** object model
    public int Count
    {
      get { return _list.Count; }
    }

    public int Total
    {
      get { return _total; }
    }

    public string this[int index]
    {
      get
      {
      	return _list[index];
      }
    }

    public void Clear()
    {
      _total = 0;
      _list.Clear();
      _ht.Clear();
    }

    public void Add(string value)
    {
      _total++;
      if (!_ht.ContainsKey(value))
      {
        _ht.Add(value, Count);
        _list.Add(value);
      }
    }

    public int IndexOf(string value)
    {
    	// A string that was never added makes the dictionary throw rather than return -1.
    	return _ht[value];
    }
  }
}
