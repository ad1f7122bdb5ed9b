using System;
using Android.Views;
using Android.Widget;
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

        protected override void SetTypeface() => SetMediumTypeface(PropertyNameTextView, PropertyValueTextView);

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
            PropertyValueTextView.Text = string.Empty;
            BindText(template, viewModel, action, PropertyNameTextView, PropertyValueTextView, value => TypeCast.ToString(value));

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
