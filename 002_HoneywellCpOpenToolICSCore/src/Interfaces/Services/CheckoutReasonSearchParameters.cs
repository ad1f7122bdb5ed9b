/*
 * Filter for checkout-reason searches: an optional project id and a checkout type that always has
 * a value.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public class CheckoutReasonSearchParameters
    {
        public int? ProjectId;
        public CheckoutType CheckoutType;
    }
}
