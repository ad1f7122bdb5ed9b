namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Checkout result compared with stored status ids; numbered like PointCheckoutStatus.
    /// </summary>
    public enum CheckoutStatus
    {
        Passed = 1,
        Pass = Passed,
        Failed = 2,
        Unable = 3,
        NotTested = 4,
        NotEvaluated = NotTested,
        NotRequired = 5
    }
}
