using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    /// <summary>
    /// Which key of a TwoKeyDictionary a lookup uses. The names callers use for the same key share
    /// one value.
    /// </summary>
    public enum Key
    {
        First = 0,
        Key1 = First,
        V = First,

        Second = 1,
        Key2 = Second,
        key1 = Second,
        N = Second
    }

    /// <summary>
    /// Converts between the two keys of the same entry.
    /// </summary>
    public interface IObjectSwitcher<TFirst, TSecond>
    {
        bool ContainsSecondKey(TSecond second);

        TSecond SwitchToSecond(TFirst first);

        TFirst SwitchToFirst(TSecond second);
    }

    /// <summary>
    /// Values reachable by either of two keys (for example a guid and a local id). Lookups of a
    /// missing key give null (the default key for the Switch methods). Not thread safe.
    /// </summary>
    public class TwoKeyDictionary<TFirst, TSecond, TValue> : IObjectSwitcher<TFirst, TSecond>
        where TValue : class
    {
        private readonly Dictionary<TFirst, Entry> _byFirst = new Dictionary<TFirst, Entry>();
        private readonly Dictionary<TSecond, Entry> _bySecond = new Dictionary<TSecond, Entry>();

        /// <summary>
        /// Stores the value under both keys, replacing any entry that has either key.
        /// </summary>
        public TValue this[TFirst first, TSecond second]
        {
            set
            {
                RemoveByFirst(first);
                RemoveBySecond(second);
                var entry = new Entry { First = first, Second = second, Value = value };
                _byFirst[first] = entry;
                _bySecond[second] = entry;
            }
        }

        /// <summary>
        /// Looks the value up by the first or the second key.
        /// </summary>
        public TValue this[object key, Key which]
        {
            get
            {
                Entry entry;
                if (which == Key.First)
                {
                    return key is TFirst && _byFirst.TryGetValue((TFirst)key, out entry) ? entry.Value : null;
                }

                return key is TSecond && _bySecond.TryGetValue((TSecond)key, out entry) ? entry.Value : null;
            }
        }

        public TValue this[TFirst first]
        {
            get
            {
                Entry entry;
                return first != null && _byFirst.TryGetValue(first, out entry) ? entry.Value : null;
            }
        }

        public IEnumerable<TValue> Values
        {
            get
            {
                foreach (var entry in _byFirst.Values)
                {
                    yield return entry.Value;
                }
            }
        }

        /// <summary>
        /// Adds every item under the keys the selectors give; existing entries stay.
        /// </summary>
        public void FillTwoKeyDictionary(IEnumerable<TValue> items, Func<TValue, TFirst> firstKey, Func<TValue, TSecond> secondKey)
        {
            foreach (var item in items)
            {
                this[firstKey(item), secondKey(item)] = item;
            }
        }

        public void RemoveByFirst(TFirst first)
        {
            Entry entry;
            if (first != null && _byFirst.TryGetValue(first, out entry))
            {
                _byFirst.Remove(first);
                _bySecond.Remove(entry.Second);
            }
        }

        public void Clear()
        {
            _byFirst.Clear();
            _bySecond.Clear();
        }

        public bool ContainsFirstKey(TFirst first)
        {
            return first != null && _byFirst.ContainsKey(first);
        }

        public bool ContainsSecondKey(TSecond second)
        {
            return second != null && _bySecond.ContainsKey(second);
        }

        public TSecond SwitchToSecond(TFirst first)
        {
            Entry entry;
            return first != null && _byFirst.TryGetValue(first, out entry) ? entry.Second : default(TSecond);
        }

        public TFirst SwitchToFirst(TSecond second)
        {
            Entry entry;
            return second != null && _bySecond.TryGetValue(second, out entry) ? entry.First : default(TFirst);
        }

        public void RemoveBySecond(TSecond second)
        {
            Entry entry;
            if (second != null && _bySecond.TryGetValue(second, out entry))
            {
                _bySecond.Remove(second);
                _byFirst.Remove(entry.First);
            }
        }

        private class Entry
        {
            public TFirst First;
            public TSecond Second;
            public TValue Value;
        }
    }
}
