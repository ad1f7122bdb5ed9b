/*
 * A flags enum, so Input and Output combine into the value 3.
 */
using System;
namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    [Flags]
    public enum PositionType
    {
        Input = 1,
        Output = 2
    }
}
