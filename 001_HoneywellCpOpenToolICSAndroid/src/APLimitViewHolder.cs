/*
 * Shows one row of an advanced-property list: a property title plus checkboxes that enable the low
 * and high limits. SetData stores the template and point view model, binds each checkbox one-way
 * to a flag of the LimitEnable value read by reflection from the named property, and rewires the
 * CheckedChange handlers. When a box changes, UpdatePresenterValue reads the current LimitEnable
 * from the view model for the point type. It combines the changed box with the model's other flag
 * and sends the pair through the stored action only when it differs from the model.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using System;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class APLimitViewHolder : APBaseCheckboxViewHolder
    {
        /// <summary>
        /// Kept from the latest SetData so UpdatePresenterValue can read the model's current
        /// limits.
        /// </summary>
        private PointCheckoutBase _pointViewModel;

        public TextView PropertyNameTextView { get; private set; }

        public TextView HighLimitTextView { get; private set; }

        public TextView LowLimitTextView { get; private set; }

        public CheckBox HighLimitCheckBox { get; private set; }

        public CheckBox LowLimitCheckBox { get; private set; }

        public APLimitViewHolder(View itemView) : base(itemView)
        {
            PropertyNameTextView = itemView.FindViewById<TextView>(Resource.Id.title_limit_property);
            HighLimitTextView = itemView.FindViewById<TextView>(Resource.Id.text_limit_high);
            LowLimitTextView = itemView.FindViewById<TextView>(Resource.Id.text_limit_low);
            HighLimitCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.check_limit_high);
            LowLimitCheckBox= itemView.FindViewById<CheckBox>(Resource.Id.check_limit_low);
        }

        protected override void SetTypeface()
        {
            // One font loaded from the assets is applied to all three text views.
            using (var typeFace = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                PropertyNameTextView.Typeface = typeFace;
                LowLimitTextView.Typeface = typeFace;
                HighLimitTextView.Typeface = typeFace;
            }
        }

        public override void SetData(AdvancedPropertyTemplate template, PointCheckoutBase pointViewModel, Action<string, object> action)
        {
            base.SetData(template, pointViewModel, action);
            _pointViewModel = pointViewModel;
            _pointType = template.PointType;
            _action = action;
            _bindingPropertyName = template.PropertyName;

            // Cleared first so a reused holder keeps no bindings from an earlier row when this
            // template has no property name.
            _bindingSwitchOne = null;
            _bindingSwitchTwo = null;

            PropertyNameTextView.Text = template.Title;

            if (!string.IsNullOrEmpty(template.PropertyName))
            {
                _bindingSwitchOne = new Binding<object, bool>(pointViewModel, template.PropertyName, LowLimitCheckBox, "Checked", BindingMode.OneWay);
                _bindingSwitchOne.ConvertSourceToTarget(arg =>
                {
                    // The converter ignores its argument and re-reads the property by reflection;
                    // a value that is not a LimitEnable, including null, leaves the box unchecked.
                    var value = pointViewModel.GetType().GetProperty(template.PropertyName).GetValue(pointViewModel);
                    return value is LimitEnable && (value as LimitEnable).LowLimitEnable;
                });

                _bindingSwitchTwo = new Binding<object, bool>(pointViewModel, template.PropertyName, HighLimitCheckBox, "Checked", BindingMode.OneWay);
                _bindingSwitchTwo.ConvertSourceToTarget(arg =>
                {
                    var value = pointViewModel.GetType().GetProperty(template.PropertyName).GetValue(pointViewModel);
                    return value is LimitEnable && (value as LimitEnable).HighLimitEnable;
                });
            }

            // Removing before adding leaves exactly one subscription per box when the holder is
            // reused for another row, so a single tick raises a single update.
            LowLimitCheckBox.CheckedChange -= UpdatePresenterValue;
            HighLimitCheckBox.CheckedChange -= UpdatePresenterValue;

            LowLimitCheckBox.CheckedChange += UpdatePresenterValue;
            HighLimitCheckBox.CheckedChange += UpdatePresenterValue;

            // Editability comes from the template, so read-only rows show their limits but cannot
            // be toggled.
            LowLimitCheckBox.Enabled = template.IsEditable;
            HighLimitCheckBox.Enabled = template.IsEditable;
        }

        private void UpdatePresenterValue(object sender, System.EventArgs args)
        {
            LimitEnable limit = null;

            // Picks the LimitEnable of the concrete view model that matches the point type
            // recorded by SetData.
            switch (_pointType)
            {
                case DbPointType.AI:
                    limit = (_pointViewModel as AiPointCheckoutViewModel).LimitEnable;
                    break;
                case DbPointType.AO:
                    limit = (_pointViewModel as AoPointCheckoutViewModel).LimitEnable;
                    break;
                case DbPointType.AV:
                    limit = (_pointViewModel as AvPointCheckoutViewModel).LimitEnable;
                    break;
                case DbPointType.ACC:
                    limit = (_pointViewModel as AccPointCheckoutViewModel).LimitEnable;
                    break;
            }

            // Only the box that raised the event is taken from the view; the other flag comes from
            // the model. Example: the model has low=false and high=true, and the user ticks low,
            // giving low=true and high=true, which differs, so it is sent. When the binding sets
            // Checked to the model's own value, both flags match and nothing is sent back.
            bool low = ReferenceEquals(sender, LowLimitCheckBox) ? LowLimitCheckBox.Checked : limit.LowLimitEnable;
            bool high = ReferenceEquals(sender, HighLimitCheckBox) ? HighLimitCheckBox.Checked : limit.HighLimitEnable;
            if (low != limit.LowLimitEnable || high != limit.HighLimitEnable)
            {
                // Both flags are sent together, so ticking one also re-sends the model's current
                // state of the other.
                _action(_bindingPropertyName, GetLimitEnableValue(low, high));
            }
        }
    }
}
