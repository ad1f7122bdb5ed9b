using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    public static class ForeachMultipliedSetsExtension
    {
        /// <summary>
        /// Runs the action once for every combination of one element from each of the four lists
        /// (their cartesian product); an empty list means no runs.
        /// </summary>
        public static void ForeachMultipliedSets<T1, T2, T3, T4>(this List<T1> first, List<T2> second, List<T3> third, List<T4> fourth,
            Action<T1, T2, T3, T4> action)
        {
            foreach (var a in first)
            {
                foreach (var b in second)
                {
                    foreach (var c in third)
                    {
                        foreach (var d in fourth)
                        {
                            action(a, b, c, d);
                        }
                    }
                }
            }
        }
    }
}
