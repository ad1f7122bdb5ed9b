namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Result of a point, wiring or sequence checkout, as stored in PointStatusId, WiringStatusId,
    /// CheckoutStatusId and SOO.CheckoutStatus. The screens name the stored values in
    /// several ways; those names share the values.
    /// </summary>
    public enum PointCheckoutStatus
    {
        Blank = 0,
        NoStatus = Blank,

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

        // A new point starts at 4 (DataPointCoreModel); imported software points get 5 for wiring.
        NotTested = 4,
        TestAgain = NotTested,
        NotCheckedOut = NotTested,

        NotRequired = 5,
        Waived = NotRequired,
        CheckedOut = NotRequired
    }
}
