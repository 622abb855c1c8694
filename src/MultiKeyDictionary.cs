/*
 * Two-level dictionary: an outer key maps to an inner dictionary, which the indexer creates on
 * first read so callers can index both levels without checks.
 */
using System.Collections.Generic;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>>
{
    public new Dictionary<T2, T3> this[T1 key]
    {
        get
        {
            if (!ContainsKey(key))
            {
                Add(key, new Dictionary<T2, T3>());
            }
            TryGetValue(key, out var res);
            return res;
        }
    }

    public bool ContainsKey(T1 key1, T2 key2)
    {
        TryGetValue(key1, out var res);
        // A missing outer key leaves res null.
        if (res == null)
        {
            return false;
        }

        return res.ContainsKey(key2);
    }
}
