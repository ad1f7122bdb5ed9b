/*
 * Carries a checkout status, reason, comment and checkout type; the constructor fills in defaults
 * for the last three.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class CheckoutInfo
    {
        public int CheckoutStatusId { get; set; }

        public int ReasonId { get; set; }

        public string Comment { get; set; }

        public CheckoutType CheckoutType { get; set; }

        /// <summary>
        /// Defaults are reason 0, an empty comment and the DataPoint type; CheckoutStatusId is left
        /// at 0.
        /// </summary>
        public CheckoutInfo()
        {
            ReasonId = 0;
            Comment = string.Empty;
            CheckoutType = CheckoutType.DataPoint;
        }
    }
}
