namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    /// <summary>
    /// The overview data of a project, under the name the project list resolves it by.
    /// </summary>
    public interface IOverviewService : IOverviewDataService
    {
    }

    /// <summary>
    /// The controllers counted in the overview, under the name the project list resolves them by.
    /// </summary>
    public interface IOverviewControllerService : IControllerService
    {
    }
}
