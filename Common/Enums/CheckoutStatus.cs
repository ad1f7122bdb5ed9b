namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Checkout result compared with stored status ids; numbered like PointCheckoutStatus.
    /// </summary>
    public enum CheckoutStatus
    {
        NotTested = 0,
        NotEvaluated = NotTested,
        Passed = 1,
        Pass = Passed,
        Failed = 2,
        Unable = 3,
        NotRequired = 4
    }
}
