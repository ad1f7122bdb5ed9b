namespace Honeywell.CPOpen.Tool.ICS.Presentation.Enums
{
    /// <summary>
    /// Whether the rows of a functional checkout point list show their details.
    /// </summary>
    public enum FCExpandState
    {
        Collapse,
        Expand
    }
}
