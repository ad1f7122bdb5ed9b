using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util
{
    public static class CheckoutStatusHelper
    {
        /// <summary>
        /// The status a stored status id stands for.
        /// </summary>
        public static PointCheckoutStatus GetPointCheckoutStatus(int checkoutStatusId)
        {
            return (PointCheckoutStatus)checkoutStatusId;
        }
    }

    /// <summary>
    /// Choice lists and names of point settings shown by the screens.
    /// </summary>
    public static class PointTypeMapperHelper
    {
        private static readonly Dictionary<string, PointCheckoutStatus> StatusNames = new Dictionary<string, PointCheckoutStatus>
        {
            { "Not tested", PointCheckoutStatus.NotTested },
            { "Passed", PointCheckoutStatus.Passed },
            { "Failed", PointCheckoutStatus.Failed },
            { "Unable to test", PointCheckoutStatus.UnableToTest },
            { "Not required", PointCheckoutStatus.NotRequired }
        };

        /// <summary>
        /// Safety positions of an analog output, by stored value.
        /// </summary>
        public static Dictionary<int, string> GetAoSafetyPositions()
        {
            return new Dictionary<int, string>
            {
                { (int)AoSafetyPosition.Hold, "Hold" },
                { (int)AoSafetyPosition.Minimum, "Minimum" },
                { (int)AoSafetyPosition.Maximum, "Maximum" }
            };
        }

        /// <summary>
        /// Safety positions of a binary output, by stored value.
        /// </summary>
        public static Dictionary<int, string> GetBoSafetyPositions()
        {
            return new Dictionary<int, string>
            {
                { 0, "Hold" },
                { 1, "Off" },
                { 2, "On" }
            };
        }

        /// <summary>
        /// The status id of a status shown as text ("Passed", "Unable to test", ...) or named as
        /// in PointCheckoutStatus; any other text gives NotTested.
        /// </summary>
        public static int GetPointCheckoutStatus(string checkoutStatus)
        {
            PointCheckoutStatus status;
            if (checkoutStatus == null)
            {
                return (int)PointCheckoutStatus.NotTested;
            }

            if (StatusNames.TryGetValue(checkoutStatus, out status) || Enum.TryParse(checkoutStatus, out status))
            {
                return (int)status;
            }

            return (int)PointCheckoutStatus.NotTested;
        }
    }
}
