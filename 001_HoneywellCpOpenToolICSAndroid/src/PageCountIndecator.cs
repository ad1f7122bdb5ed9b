namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Dots of the overview page indicator.
    /// </summary>
    public enum PageCountIndecator
    {
        Zero = 0
    }
}
