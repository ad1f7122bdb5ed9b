/*
 * Declares a generic mapping contract that converts one reference type into another, either a
 * single object or a whole sequence.
 */
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    public interface IObjectMapper
    {
        TRes Map<TRes, TSource>(TSource source)
            where TRes : class
            where TSource : class;

        IEnumerable<TRes> Map<TRes, TSource>(IEnumerable<TSource> sourceList)
             where TRes : class
            where TSource : class;
    }
}
