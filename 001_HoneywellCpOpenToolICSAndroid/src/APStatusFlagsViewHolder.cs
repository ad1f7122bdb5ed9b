using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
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

        protected override void SetTypeface()
        {
            using (var typeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                PropertyNameTextView.Typeface = typeface;
                InAlarmCheckBox.Typeface = typeface;
                FaultCheckBox.Typeface = typeface;
                OverriddenCheckBox.Typeface = typeface;
                OutOfServiceCheckBox.Typeface = typeface;
            }
        }

        public override void SetData(AdvancedPropertyTemplate template, PointCheckoutBase pointViewModel, Action<string, object> action = null)
        {
            base.SetData(template, pointViewModel, action);
            _pointType = template.PointType;
            _bindingPropertyName = template.PropertyName;
            PropertyNameTextView.Text = template.Title;

            if (!string.IsNullOrEmpty(template.PropertyName))
            {
                // The binding only drives the checkboxes through its converter; the text it
                // writes is the template title.
                _binding = new Binding<object, string>(pointViewModel, template.PropertyName, PropertyNameTextView, nameof(PropertyNameTextView.Text), BindingMode.OneWay);
                _binding.ConvertSourceToTarget(value =>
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
}
