using System;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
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

        protected override void SetTypeface() => SetMediumTypeface(PropertyNameTextView, PropertyValueEditText);

        public override void SetData(AdvancedPropertyTemplate template, PointCheckoutBase pointViewModel, Action<string, object> action = null)
        {
            base.SetData(template, pointViewModel, action);
            PropertyValueEditText.InputType = template.KeyboardType;
            PropertyValueEditText.ImeOptions = ImeAction.Done;
            PropertyValueEditText.Enabled = template.IsEditable;
            BindText(template, pointViewModel, action, PropertyNameTextView, PropertyValueEditText, value => TypeCast.ToString(value));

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
