namespace Honeywell.CPOpen.Tool.ICS.Presentation.Enums
{
    /// <summary>
    /// A level of the controller filters; the value is the filter group's position.
    /// </summary>
    public enum FilterLevel
    {
        Level0 = 0,
        SubnetLevel = 1,
        PlantLevel = 2
    }
}
