using Android.Views;
using GalaSoft.MvvmLight.Helpers;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Base of the rows whose checkboxes show the flags of one bit-string property. The values
    /// sent on are the property's byte as the point checkout services store it: the flags in
    /// the last bits, in BACnet order, the first flag the most significant.
    /// </summary>
    public class APBaseCheckboxViewHolder : APBaseViewHolder
    {
        protected Binding<object, bool> _bindingSwitchOne;
        protected Binding<object, bool> _bindingSwitchTwo;
        protected Binding<object, bool> _bindingSwitchThree;

        public APBaseCheckboxViewHolder(View itemView) : base(itemView)
        {
        }

        /// <summary>
        /// Limit_Enable: low limit, then high limit.
        /// </summary>
        protected byte GetLimitEnableValue(bool lowLimitEnable, bool highLimitEnable)
        {
            return new[] { false, false, false, false, false, false, lowLimitEnable, highLimitEnable }.BoolArrayToByte();
        }

        /// <summary>
        /// Event_Enable: to-offnormal, to-fault, to-normal.
        /// </summary>
        protected byte GetEventEnableValue(bool toOffNormal, bool toFault, bool toNormal)
        {
            return new[] { false, false, false, false, false, toOffNormal, toFault, toNormal }.BoolArrayToByte();
        }

        public override void ReleaseData()
        {
            base.ReleaseData();
            _bindingSwitchOne?.Detach();
            _bindingSwitchTwo?.Detach();
            _bindingSwitchThree?.Detach();
            _bindingSwitchOne = null;
            _bindingSwitchTwo = null;
            _bindingSwitchThree = null;
        }
    }
}
