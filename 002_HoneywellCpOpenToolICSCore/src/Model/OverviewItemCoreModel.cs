namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    /// <summary>
    /// One item of a controller's overview status, as the project list keeps them.
    /// </summary>
    public class OverviewItemCoreModel : Honeywell.CPOpen.Tool.ICS.Core.Model.BaseCoreModel
    {
    }
}
