using System;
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

        /// <summary>
        /// Percentages of total, rounded; all zero when total is zero.
        /// </summary>
        public static OverviewItemViewModel FromCounts(CheckoutType checkoutName, int passed, int failed, int unableToTest, int notTested, int total)
        {
            return new OverviewItemViewModel
            {
                CheckoutName = checkoutName,
                Passed = Percent(passed, total),
                Failed = Percent(failed, total),
                UnableToTest = Percent(unableToTest, total),
                NotTested = Percent(notTested, total)
            };
        }

        private static int Percent(int count, int total)
        {
            return total <= 0 ? 0 : (int)Math.Round(count * 100.0 / total);
        }
    }
}
