namespace Honeywell.CPOpen.Tool.ICS.Presentation.Enums
{
    /// <summary>
    /// Which list a filter screen narrows.
    /// </summary>
    public enum FilterType
    {
        Controller,
        Point
    }
}
