using System;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Read-only row with the four status flags of a point: in alarm, fault, overridden and out of
    /// service. The property is the Status_Flags byte, the flags in its last four bits, in alarm
    /// the most significant.
    /// </summary>
    public class APStatusFlagsViewHolder : APBaseViewHolder
    {
        public TextView PropertyNameTextView { get; private set; }

        public CheckBox InAlarmCheckBox { get; private set; }

        public CheckBox FaultCheckBox { get; private set; }

        public CheckBox OverriddenCheckBox { get; private set; }

        public CheckBox OutOfServiceCheckBox { get; private set; }

        public APStatusFlagsViewHolder(View itemView) : base(itemView)
        {
            PropertyNameTextView = itemView.FindViewById<TextView>(Resource.Id.tv_ap_status_title);
            InAlarmCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.cb_ap_status_in_alarm);
            FaultCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.cb_ap_status_fault);
            OverriddenCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.cb_ap_status_overridden);
            OutOfServiceCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.cb_ap_status_out_of_service);
        }

        protected override void SetTypeface() => SetMediumTypeface(PropertyNameTextView, InAlarmCheckBox, FaultCheckBox, OverriddenCheckBox, OutOfServiceCheckBox);

        public override void SetData(AdvancedPropertyTemplate template, PointCheckoutBase pointViewModel, Action<string, object> action = null)
        {
            base.SetData(template, pointViewModel, action);
            // The binding only drives the checkboxes through its converter; the text it writes is
            // the template title.
            BindText(template, pointViewModel, null, PropertyNameTextView, PropertyNameTextView, value =>
            {
                var flags = value.ToByte().ByteToBoolArray();
                InAlarmCheckBox.Checked = flags[4];
                FaultCheckBox.Checked = flags[5];
                OverriddenCheckBox.Checked = flags[6];
                OutOfServiceCheckBox.Checked = flags[7];
                return template.Title;
            });
        }
    }
}
