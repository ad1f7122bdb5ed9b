/*
 * Holds one ConcurrentQueue per member of an enum priority type and hands items out lowest enum
 * value first, in arrival order within a priority. The constructor fills the dictionary once, and
 * afterwards only the queues change, never the dictionary. Enqueue without a priority and TryAdd
 * use DefaultPriority. DefaultPriority starts as the enum's zero value, so a lookup throws
 * KeyNotFoundException if zero is not a member. TryDequeue, ToArray and the enumerators all walk
 * the queues in ascending key order.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Honeywell.CPOpen.Tool.ICS.Core.Utilities
{
    /// <summary>
    /// Ref : http://stackoverflow.com/questions/10387593/thread-safe-concurrent-priority-queue
    /// </summary>
    public class ConcurrentPriorityQueue<TPriority, TValue> : IProducerConsumerCollection<TValue>
    {
        private IDictionary<TPriority, ConcurrentQueue<TValue>> dict;

        public ConcurrentPriorityQueue()
        {
            dict = new Dictionary<TPriority, ConcurrentQueue<TValue>>();

            // Without this check, Enum.GetValues would throw a less clear error for a non-enum
            // type.
            if (!typeof(TPriority).GetTypeInfo().IsEnum)
            {
                throw new NotSupportedException("The priority type must be of enumeration.");
            }

            // An enum with two names for the same value yields that value twice, so dict.Add
            // throws ArgumentException.
            foreach (TPriority priority in Enum.GetValues(typeof(TPriority)))
            {
                dict.Add(priority, new ConcurrentQueue<TValue>());
            }
        }

        public TPriority DefaultPriority { get; set; }

        #region IProducerConsumerCollection<TValue> Members

        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public Object SyncRoot
        {
            get
            {
                throw new NotSupportedException("ConcurrentPriorityQueue_SyncRoot_NotSupported");
            }
        }

        public void CopyTo(Array array, Int32 index)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }

            (dict[DefaultPriority] as ICollection).CopyTo(array, index);
        }  
        public Int32 Count
        {
            get
            {   
                // Each queue's count is read separately, so while other threads are adding or
                // removing, the total may not match any single moment.
                return dict.Values.Select(q => q.Count).Sum();
            }
        }

        public IEnumerator GetEnumerator()
        {
            // The Aggregate call merges the queues into new queues, so the result is a copy taken
            // at that moment. For Low=0 holding [a] and High=1 holding [b], the result is a then
            // b. With no enum members, Aggregate throws InvalidOperationException.
            return dict.OrderBy(k => k.Key).Select(q => q.Value).Aggregate((q1, q2) => new ConcurrentQueue<TValue>(q1.Concat(q2))).GetEnumerator();
        }
  
        public void CopyTo(TValue[] array, Int32 index)
        {
            if (null == array)
            {
                throw new ArgumentNullException("array");
            }

            dict[DefaultPriority].CopyTo(array, index); 
        }

        public TValue[] ToArray()
        {
            return dict.OrderBy(k => k.Key).Select(q => q.Value).Aggregate((q1, q2) => new ConcurrentQueue<TValue>(q1.Concat(q2))).ToArray();
        }

        public Boolean TryAdd(TValue item)
        {
            dict[DefaultPriority].Enqueue(item);
            return true;
        }

        public void Enqueue(TValue item)
        {
            dict[DefaultPriority].Enqueue(item);
        }
        public void Enqueue(TValue item, TPriority priority)
        {
            dict[priority].Enqueue(item);
        }

        public Boolean TryDequeue(out TValue item)
        { 
            // This assignment is needed for the compiler when the dictionary has no queues to try.
            item = default(TValue) ;

            // If queue 0 is empty and queue 1 holds x, the first TryDequeue fails and the second
            // returns x.
            foreach (var queue in dict.OrderBy(kvp=>kvp.Key).Select(kvp=>kvp.Value))
            {
                if (queue.TryDequeue(out item))
                {
                    return true;
                }
            }

            return false;
        }

        public Boolean TryTake(out TValue item)
        {
            return dict[DefaultPriority].TryDequeue(out item);  
        } 
 
        IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator()
        {
            return dict.OrderBy(k => k.Key)
                       .Select(q=>q.Value)
                       .Aggregate((q1, q2) => new ConcurrentQueue<TValue>(q1.Concat(q2)))
                       .GetEnumerator();
        }
         #endregion
    }
}
