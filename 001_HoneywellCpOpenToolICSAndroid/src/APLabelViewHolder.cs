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
    /// Read-only row: the template title and the value of the named property as text. A row
    /// given an action (relinquish default) sends the property name and the shown value when
    /// tapped.
    /// </summary>
    public class APLabelViewHolder : APBaseViewHolder
    {
        public TextView PropertyNameTextView { get; private set; }

        public TextView PropertyValueTextView { get; private set; }

        public APLabelViewHolder(View itemView) : base(itemView)
        {
            PropertyNameTextView = itemView.FindViewById<TextView>(Resource.Id.tv_ap_label_title);
            PropertyValueTextView = itemView.FindViewById<TextView>(Resource.Id.tv_ap_label_value);
        }

        protected override void SetTypeface()
        {
            using (var typeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                PropertyNameTextView.Typeface = typeface;
                PropertyValueTextView.Typeface = typeface;
            }
        }

        public override void SetData(AdvancedPropertyTemplate template, PointCheckoutBase pointViewModel, Action<string, object> action = null)
        {
            base.SetData(template, pointViewModel, action);
            Bind(template, pointViewModel, action);
        }

        public override void SetData(AdvancedPropertyTemplate template, EventEnrollmentBase pointViewModel, Action<string, object> action = null)
        {
            base.SetData(template, pointViewModel, action);
            Bind(template, pointViewModel, action);
        }

        private void Bind(AdvancedPropertyTemplate template, object viewModel, Action<string, object> action)
        {
            _action = action;
            _pointType = template.PointType;
            _bindingPropertyName = template.PropertyName;
            PropertyNameTextView.Text = template.Title;
            PropertyValueTextView.Text = string.Empty;

            if (!string.IsNullOrEmpty(template.PropertyName))
            {
                _binding = new Binding<object, string>(viewModel, template.PropertyName, PropertyValueTextView, nameof(PropertyValueTextView.Text), BindingMode.OneWay);
                _binding.ConvertSourceToTarget(value => TypeCast.ToString(value));
            }

            // Removing before adding keeps one handler however often a recycled row is bound.
            ItemView.Click -= OnRowClick;
            if (action != null)
            {
                ItemView.Click += OnRowClick;
            }
        }

        private void OnRowClick(object sender, EventArgs e)
        {
            _action?.Invoke(_bindingPropertyName, PropertyValueTextView.Text);
        }
    }
}
