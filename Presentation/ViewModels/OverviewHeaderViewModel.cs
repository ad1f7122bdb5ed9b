namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// Controller counts at the top of the project overview.
    /// </summary>
    public class OverviewHeaderViewModel
    {
        public int TotalControllersCount { get; set; }

        public int PlantControllersCount { get; set; }

        public int UnitaryControllersCount { get; set; }
    }
}
