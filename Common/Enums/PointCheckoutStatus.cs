namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Result of a point, wiring or sequence checkout, as stored in PointStatusId, WiringStatusId,
    /// CheckoutStatusId and SOO.CheckoutStatus. The screens name the five stored values in
    /// several ways; those names share the values.
    /// </summary>
    public enum PointCheckoutStatus
    {
        NotTested = 0,
        TestAgain = NotTested,
        NoStatus = NotTested,
        Blank = NotTested,
        NotCheckedOut = NotTested,

        Passed = 1,
        Pass = Passed,
        Success = Passed,
        NominalApplied = Passed,

        Failed = 2,
        Fail = Failed,
        NominalNotApplied = Failed,

        UnableToTest = 3,
        PartiallyCheckedOut = UnableToTest,
        NotComplete = UnableToTest,
        CheckedOutToTemplate = UnableToTest,

        NotRequired = 4,
        Waived = NotRequired,
        CheckedOut = NotRequired
    }
}
