namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.ItemModel
{
    /// <summary>
    /// The three event transitions of a BACnet transition bit string, held as the number Core
    /// packs it into: value 4 is to-offnormal, 2 to-fault and 1 to-normal.
    /// </summary>
    public abstract class TransitionFlags
    {
        protected TransitionFlags(int bits)
        {
            ToOffNormal = (bits & 4) != 0;
            ToFault = (bits & 2) != 0;
            ToNormal = (bits & 1) != 0;
        }

        public bool ToOffNormal { get; }

        public bool ToFault { get; }

        public bool ToNormal { get; }
    }
}
