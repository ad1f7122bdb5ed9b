namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// The point's Limit_Enable bit string, held as the number Core packs it into: value 2 enables
    /// the low limit and value 1 the high limit.
    /// </summary>
    public class LimitEnable
    {
        public LimitEnable(int bits)
        {
            LowLimitEnable = (bits & 2) != 0;
            HighLimitEnable = (bits & 1) != 0;
        }

        public bool LowLimitEnable { get; }

        public bool HighLimitEnable { get; }
    }
}
