/*
 * Fills one property-list row with a label and a checkbox tied to an integer property of a point
 * view model. SetData runs on every bind and can run again on the same holder, so it first drops
 * the previous two-way binding and change handler. Edits reach the caller through the action
 * delegate kept by the base class. On each check change the action gets a bool. On CB_TYPE3 rows a
 * click gets the whole view model, but only while the property equals 1.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using GalaSoft.MvvmLight.Helpers;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class APCheckboxViewHolder : APBaseViewHolder
    {
        public TextView PropertyNameTextView { get; private set; }
        public CheckBox PropertyValueCheckbox { get; private set; }

        private PointCheckoutBase _pointViewModel;
        private GalaSoft.MvvmLight.Helpers.Binding<object, bool> _checkedBinding;

        public APCheckboxViewHolder(View itemView) : base(itemView)
        {
            PropertyNameTextView = itemView.FindViewById<TextView>(Resource.Id.txt_apCheckBoxPropertyName);
            PropertyValueCheckbox = itemView.FindViewById<CheckBox>(Resource.Id.cb_apCheckBoxPropertyValue);
        }

        /// <summary>
        /// Loads the medium font from the app assets on each call and applies it to the name label
        /// only; the value checkbox keeps its default typeface.
        /// </summary>
        protected override void SetTypeface()
        {
            Typeface typeMedium = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "fonts/HoneywellSans-Medium.otf");
            PropertyNameTextView.Typeface = typeMedium;
            typeMedium.Dispose();
        }

        public override void SetData(AdvancedPropertyTemplate template, PointCheckoutBase pointViewModel, Action<string, object> action = null)
        {
            base.SetData(template, pointViewModel, action);

            _action = action;
            _pointType = template.PointType;
            _bindingPropertyName = template.PropertyName;
            PropertyNameTextView.Text = template.Title;

            // On CB_TYPE3 rows, clicks on the label and on the checkbox both report to the action
            // with the view model itself. These listeners are added on top of the CheckedChange
            // handler set below.
            if (template.Type == AdvancedPropertyType.CB_TYPE3)
            {
                PropertyNameTextView.SetOnClickListener(new EventEnrollmentClickListener(this, template.PropertyName, pointViewModel));
                PropertyValueCheckbox.SetOnClickListener(new EventEnrollmentClickListener(this, template.PropertyName, pointViewModel));
            }

            // Detaching first stops a recycled holder's old binding from pushing a previous
            // point's value into this checkbox, or writing this checkbox back into that point.
            _checkedBinding?.Detach();
            _checkedBinding = null;
            if (!string.IsNullOrEmpty(template.PropertyName))
            {
                _checkedBinding = new GalaSoft.MvvmLight.Helpers.Binding<object, bool>(pointViewModel, template.PropertyName,
                    PropertyValueCheckbox,
                    "Checked",
                    mode: BindingMode.TwoWay
                );
                // The source value is cast to int, so the property must hold an int. Any nonzero
                // value checks the box, so 2 shows as checked. Unchecking writes 0 back and
                // checking writes 1.
                _checkedBinding.ConvertSourceToTarget(arg => ((int)arg) != 0);
                _checkedBinding.ConvertTargetToSource(value => value ? 1 : 0);
            }

            // Removing first keeps a single handler when a recycled holder gets SetData again,
            // and none on a non-editable row.
            PropertyValueCheckbox.CheckedChange -= UpdatePresenterValue;
            if (template.IsEditable)
            {
                PropertyValueCheckbox.CheckedChange += UpdatePresenterValue;
            }
            this.PropertyValueCheckbox.Enabled = template.IsEditable;
        }

        /// <summary>
        /// Passes the bound property name and the checkbox's new state as a bool.
        /// </summary>
        private void UpdatePresenterValue(object sender, EventArgs args)
        {
            _action(_bindingPropertyName, PropertyValueCheckbox.Checked);
        }

        private class EventEnrollmentClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly APCheckboxViewHolder _holder;
            private readonly PointCheckoutBase _pointViewModel;
            private readonly string _propertyName;

            public EventEnrollmentClickListener(APCheckboxViewHolder holder, string propertyName, PointCheckoutBase pointViewModel) : base()
            {
                _holder = holder;
                _pointViewModel = pointViewModel;
                _propertyName = propertyName;
            }

            public void OnClick(View view)
            {
                // Reads the property by name through reflection at click time, so it sees the view
                // model's current value. Only the value 1 fires the action, with the view model as
                // payload instead of a bool.
                var cbvalue = _pointViewModel.GetType().GetProperty(_propertyName).GetValue(_pointViewModel);
                if ((int)cbvalue == 1)
                {
                    _holder._action?.Invoke(_propertyName, _pointViewModel);
                }
            }
        }
    }
}
