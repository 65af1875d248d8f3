using System.Collections;
using System.Collections.Generic;

namespace C1.LiveLinq.LiveViews.Join {

  internal partial class GroupJoinView<TOuter, TInner, TKey, TResult> {
    // Enumerates the inner rows whose key equals the specified key,
    // e.g. for key = "string1" all inner rows with
    // key "string1" will be enumerated
    internal IEnumerable<ViewRow<TInner>> FindInners(TKey key) {
      // A null key matches nothing. The scan over all inner keys is linear, so each call costs
      // O(number of inner rows).
      if (key == null) {
        yield break;
      }

      foreach (var pair in _innerKeys) {
        if (EqualityComparer<TKey>.Default.Equals(key, pair.Value)) {
          yield return pair.Key;
        }
      }
    }
  }
}
