using System;
using Android.Graphics;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Row with the template title and the value of the named property in a text field. An
    /// editable row sends the typed text with the property name when the keyboard's Done is
    /// pressed; the field then shows the value the view model holds.
    /// </summary>
    public class APTextFieldViewHolder : APBaseViewHolder
    {
        public TextView PropertyNameTextView { get; private set; }

        public EditText PropertyValueEditText { get; private set; }

        public APTextFieldViewHolder(View itemView) : base(itemView)
        {
            PropertyNameTextView = itemView.FindViewById<TextView>(Resource.Id.tv_ap_text_field_title);
            PropertyValueEditText = itemView.FindViewById<EditText>(Resource.Id.et_ap_text_field_value);
        }

        protected override void SetTypeface()
        {
            using (var typeface = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                PropertyNameTextView.Typeface = typeface;
                PropertyValueEditText.Typeface = typeface;
            }
        }

        public override void SetData(AdvancedPropertyTemplate template, PointCheckoutBase pointViewModel, Action<string, object> action = null)
        {
            base.SetData(template, pointViewModel, action);
            _action = action;
            _pointType = template.PointType;
            _bindingPropertyName = template.PropertyName;
            PropertyNameTextView.Text = template.Title;

            PropertyValueEditText.InputType = template.KeyboardType;
            PropertyValueEditText.ImeOptions = ImeAction.Done;
            PropertyValueEditText.Enabled = template.IsEditable;

            if (!string.IsNullOrEmpty(template.PropertyName))
            {
                _binding = new Binding<object, string>(pointViewModel, template.PropertyName, PropertyValueEditText, nameof(PropertyValueEditText.Text), BindingMode.OneWay);
                _binding.ConvertSourceToTarget(value => TypeCast.ToString(value));
            }

            // Removing before adding keeps one handler however often a recycled row is bound.
            PropertyValueEditText.EditorAction -= OnEditorAction;
            PropertyValueEditText.EditorAction += OnEditorAction;
        }

        private void OnEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId != ImeAction.Done)
            {
                e.Handled = false;
                return;
            }
            PropertyValueEditText.ClearFocus();
            _action?.Invoke(_bindingPropertyName, PropertyValueEditText.Text);
        }
    }
}
