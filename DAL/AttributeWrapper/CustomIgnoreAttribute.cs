using System;

namespace Honeywell.CPOpen.Tool.ICS.DAL.AttributeWrapper
{
    /// <summary>
    /// Marks a property that object extraction skips.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CustomIgnoreAttribute : Attribute
    {
    }
}
