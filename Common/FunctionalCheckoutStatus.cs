namespace Honeywell.CPOpen.Interfaces.Common
{
    /// <summary>
    /// Sequence checkout result as the sequence lists show it; the values are the stored
    /// SOO.CheckoutStatus numbers (see PointCheckoutStatus).
    /// </summary>
    public enum FunctionalCheckoutStatus
    {
        Blank = 0,
        Accept = 1,
        NotComplete = 2,
        Accessed = 3,
        // Not required, as PointCheckoutStatus.Waived; a sequence to test again (4) shows no mark.
        Waived = 5
    }
}

namespace Honeywell.CPOpen.Tool.ICS.Core
{
    /// <summary>
    /// Stored SOO.CheckoutStatus numbers that the segment percentage counts: accepted sequences
    /// count as done, rejected ones leave the base.
    /// </summary>
    public static class FunctionalCheckoutStatus
    {
        public const int Accepted = 1;

        public const int Rejected = 4;
    }
}
