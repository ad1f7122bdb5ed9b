using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// One page of the project overview: the share of points (or controllers) per result, in
    /// percent.
    /// </summary>
    public class OverviewItemViewModel
    {
        public CheckoutType CheckoutName { get; set; }

        public int Passed { get; set; }

        public int Failed { get; set; }

        public int UnableToTest { get; set; }

        public int NotTested { get; set; }
    }
}
