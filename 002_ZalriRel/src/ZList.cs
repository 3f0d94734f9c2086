/*
 * A string-keyed dictionary with helpers for prefix filtering, positional lookup and random
 * choice, used here to pick sprites by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalriRel
{
    public class ZList<TValue> : Dictionary<string, TValue>
    {
        public ZList<TValue> FilteredBy(string filter)
        {
            ZList<TValue> res = new ZList<TValue>();
            foreach (KeyValuePair<string, TValue> kvp in this)
            {
                // Keeps keys that start with filter; e.g. "walk1", "walk2" and "run" filtered by
                // "walk" keep two.
                if (kvp.Key.IndexOf(filter) == 0)
                    res.Add(kvp.Key, kvp.Value);
            }
            return res;
        }

        public TValue ValueByIndex(int i)
        {
            foreach (KeyValuePair<string, TValue> kvp in this)
            {
                if (i == 0)
                    return kvp.Value;
                i--;
            }
            // An index past the end, or a negative one, returns the type's default value.
            return default(TValue);
        }

        public TValue GetRandomValue(Random rnd)
        {
            // Next(Count) yields 0 to Count-1; an empty list yields 0 and so the default value.
            int r = rnd.Next(this.Count);
            return this.ValueByIndex(r);
        }
    }
}
