/*
 * Shows one transition-flag property as three check boxes (to off-normal, to fault, to normal) and
 * sends edits back through the action callback. Either SetData overload must run first: one binds
 * a point view model, the other an event-enrollment view model, and each clears the other's model
 * field, which UpdatePresenterValue later tests to pick what it compares against. Each of the
 * three one-way bindings reads the named property by reflection and takes one flag from whichever
 * of AckedTransitions, EventEnable or TransitionEvents it holds, giving false when it holds none
 * of these. On editable rows each box's change goes to UpdatePresenterValue, which builds the full
 * flag set and invokes the action when it differs from the model.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.AdvancedProperty;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.ItemModel;
using System;
using GalaSoft.MvvmLight.Helpers;
using Honeywell.CpOpen.Tool.ICS.Android.UserControls;
namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Row holder for three-flag transition properties; the binding fields and property name it
    /// sets live in the base checkbox holder.
    /// </summary>
    public class APEvendAndAckedViewHolder : APBaseCheckboxViewHolder
    {
        public TextView PropertyNameTextView { get; private set; }

        public TextView ToOffNormalTextView { get; private set; }
        public TextView ToFaultTextView { get; private set; }
        public TextView ToNormalTextView { get; private set; }
        public CheckBox ToOffNormalCheckBox { get; private set; }
        public CheckBox ToFaultCheckBox { get; private set; }
        public CheckBox ToNormalCheckBox { get; private set; }

        #region private variables

        /// <summary>
        /// After SetData one of these two holds the bound model and the other is null.
        /// </summary>
        private PointCheckoutBase _pointViewModel;
        private EventEnrollmentBase _enrollmentViewModel;
        #endregion
        public APEvendAndAckedViewHolder(View itemView) : base(itemView)
        {
            this.PropertyNameTextView = itemView.FindViewById<TextView>(Resource.Id.tv_label);
            this.ToOffNormalTextView = itemView.FindViewById<TextView>(Resource.Id.txt_ex_toofnormal);
            this.ToFaultTextView = itemView.FindViewById<TextView>(Resource.Id.txt_ex_tofault);
            this.ToNormalTextView = itemView.FindViewById<TextView>(Resource.Id.txt_ex_tonormal);
            this.ToOffNormalCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.cb_ex_toofnormal);
            this.ToFaultCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.cb_ex_tofault);
            this.ToNormalCheckBox = itemView.FindViewById<CheckBox>(Resource.Id.cb_ex_tonormal);
        }

        /// <summary>
        /// Gives the label and all three box captions the same asset font.
        /// </summary>
        protected override void SetTypeface()
        {
            using (var tf = Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                PropertyNameTextView.Typeface = tf;
                ToOffNormalTextView.Typeface = tf;
                ToFaultTextView.Typeface = tf;
                ToNormalTextView.Typeface = tf;
            }
        }

        #region public methods
        public override void SetData(AdvancedPropertyTemplate template, PointCheckoutBase pointViewModel, Action<string, dynamic> action = null)
        {
            base.SetData(template, pointViewModel, action);
            _pointViewModel = pointViewModel;
            _enrollmentViewModel = null;
            _action = action;
            _bindingPropertyName = template.PropertyName;
            // Cleared so no binding from an earlier bind is kept when the template names no
            // property.
            _bindingSwitchOne = null;
            _bindingSwitchTwo = null;
            _bindingSwitchThree = null;
            PropertyNameTextView.Text = template.Title;
            if (!string.IsNullOrEmpty(template.PropertyName))
            {
                _bindingSwitchOne = new Binding<object, bool>(pointViewModel, template.PropertyName, ToOffNormalCheckBox, nameof(ToOffNormalCheckBox.Checked), BindingMode.OneWay);
                // The converter ignores arg and rereads the property by reflection, so the box
                // follows the model's current object; for example an AckedTransitions with
                // ToOffNormal true checks this box.
                _bindingSwitchOne.ConvertSourceToTarget(new Func<object, bool>(arg =>
                {
                    var cpl = pointViewModel.GetType().GetProperty(template.PropertyName).GetValue(pointViewModel);
                    return (cpl is AckedTransitions) ? (cpl as AckedTransitions).ToOffNormal :
                    (cpl is EventEnable) ? (cpl as EventEnable).ToOffNormal :
                    ((cpl as TransitionEvents) != null && (cpl as TransitionEvents).ToOffNormal) ? true : false;
                }));
                // Same reflection read, taking the ToFault flag.
                _bindingSwitchTwo = new Binding<object, bool>(pointViewModel, template.PropertyName, ToFaultCheckBox, nameof(ToFaultCheckBox.Checked), BindingMode.OneWay);
                _bindingSwitchTwo.ConvertSourceToTarget(new Func<object, bool>(arg =>
                {
                    var cpl = pointViewModel.GetType().GetProperty(template.PropertyName).GetValue(pointViewModel);
                    return (cpl is AckedTransitions) ? (cpl as AckedTransitions).ToFault :
                    (cpl is EventEnable) ? (cpl as EventEnable).ToFault :
                    ((cpl as TransitionEvents) != null && (cpl as TransitionEvents).ToFault) ? true : false;
                }));
                // Same reflection read, taking the ToNormal flag.
                _bindingSwitchThree = new Binding<object, bool>(pointViewModel, template.PropertyName, ToNormalCheckBox, nameof(ToNormalCheckBox.Checked), BindingMode.OneWay);
                _bindingSwitchThree.ConvertSourceToTarget(new Func<object, bool>(arg =>
                {
                    var cpl = pointViewModel.GetType().GetProperty(template.PropertyName).GetValue(pointViewModel);
                    return (cpl is AckedTransitions) ? (cpl as AckedTransitions).ToNormal :
                    (cpl is EventEnable) ? (cpl as EventEnable).ToNormal :
                    ((cpl as TransitionEvents) != null && (cpl as TransitionEvents).ToNormal) ? true : false;
                }));
            }
            // Handlers are attached only for editable templates; removing first keeps one
            // subscription per box across rebinds.
            if (template.IsEditable)
            {
                ToOffNormalCheckBox.CheckedChange -= UpdatePresenterValue;
                ToFaultCheckBox.CheckedChange -= UpdatePresenterValue;
                ToNormalCheckBox.CheckedChange -= UpdatePresenterValue;
                ToOffNormalCheckBox.CheckedChange += UpdatePresenterValue;
                ToFaultCheckBox.CheckedChange += UpdatePresenterValue;
                ToNormalCheckBox.CheckedChange += UpdatePresenterValue;
            }
            // Read-only rows show the bound flags but their boxes cannot be changed by the user.
            ToOffNormalCheckBox.Enabled = template.IsEditable;
            ToFaultCheckBox.Enabled = template.IsEditable;
            ToNormalCheckBox.Enabled = template.IsEditable;
        }

        /// <summary>
        /// Same setup for event-enrollment view models; UpdatePresenterValue then compares
        /// against the enrollment's transition events.
        /// </summary>
        public override void SetData(AdvancedPropertyTemplate template, EventEnrollmentBase pointViewModel, Action<string, dynamic> action = null)
        {
            // Nulling _pointViewModel is what makes UpdatePresenterValue take its flags from this
            // enrollment.
            base.SetData(template, pointViewModel, action);
            _pointViewModel = null;
            _enrollmentViewModel = pointViewModel;
            _action = action;
            _bindingPropertyName = template.PropertyName;
            _bindingSwitchOne = null;
            _bindingSwitchTwo = null;
            _bindingSwitchThree = null;
            PropertyNameTextView.Text = template.Title;
            if (!string.IsNullOrEmpty(template.PropertyName))
            {
                // Same three reflection-based bindings as the point overload, reading from the
                // enrollment model.
                _bindingSwitchOne = new Binding<object, bool>(pointViewModel, template.PropertyName, ToOffNormalCheckBox, nameof(ToOffNormalCheckBox.Checked), BindingMode.OneWay);
                _bindingSwitchOne.ConvertSourceToTarget(new Func<object, bool>(arg =>
                {
                    var cpl = pointViewModel.GetType().GetProperty(template.PropertyName).GetValue(pointViewModel);
                    return (cpl is AckedTransitions) ? (cpl as AckedTransitions).ToOffNormal :
                    (cpl is EventEnable) ? (cpl as EventEnable).ToOffNormal :
                    ((cpl as TransitionEvents) != null && (cpl as TransitionEvents).ToOffNormal) ? true : false;
                }));
                _bindingSwitchTwo = new Binding<object, bool>(pointViewModel, template.PropertyName, ToFaultCheckBox, nameof(ToFaultCheckBox.Checked), BindingMode.OneWay);
                _bindingSwitchTwo.ConvertSourceToTarget(new Func<object, bool>(arg =>
                {
                    var cpl = pointViewModel.GetType().GetProperty(template.PropertyName).GetValue(pointViewModel);
                    return (cpl is AckedTransitions) ? (cpl as AckedTransitions).ToFault :
                    (cpl is EventEnable) ? (cpl as EventEnable).ToFault :
                    ((cpl as TransitionEvents) != null && (cpl as TransitionEvents).ToFault) ? true : false;
                }));
                _bindingSwitchThree = new Binding<object, bool>(pointViewModel, template.PropertyName, ToNormalCheckBox, nameof(ToNormalCheckBox.Checked), BindingMode.OneWay);
                _bindingSwitchThree.ConvertSourceToTarget(new Func<object, bool>(arg =>
                {
                    var cpl = pointViewModel.GetType().GetProperty(template.PropertyName).GetValue(pointViewModel);
                    return (cpl is AckedTransitions) ? (cpl as AckedTransitions).ToNormal :
                    (cpl is EventEnable) ? (cpl as EventEnable).ToNormal :
                    ((cpl as TransitionEvents) != null && (cpl as TransitionEvents).ToNormal) ? true : false;
                }));
            }
            // Same handler setup as the point overload, again only when the row is editable.
            if (template.IsEditable)
            {
                ToOffNormalCheckBox.CheckedChange -= UpdatePresenterValue;
                ToFaultCheckBox.CheckedChange -= UpdatePresenterValue;
                ToNormalCheckBox.CheckedChange -= UpdatePresenterValue;
                ToOffNormalCheckBox.CheckedChange += UpdatePresenterValue;
                ToFaultCheckBox.CheckedChange += UpdatePresenterValue;
                ToNormalCheckBox.CheckedChange += UpdatePresenterValue;
            }
            ToOffNormalCheckBox.Enabled = template.IsEditable;
            ToFaultCheckBox.Enabled = template.IsEditable;
            ToNormalCheckBox.Enabled = template.IsEditable;
        }
        #endregion
        // Update presenter
        private void UpdatePresenterValue(object sender, EventArgs args)
        {
            // The check compares against EventEnable on every point row, even when the bound
            // property is acked transitions, and against the transition events on an enrollment
            // row, and raises the action only when the changed box differs. The other two flags
            // are taken from the model, as a box not yet updated by its binding still shows the
            // old value.
            TransitionFlags eventEnable = _pointViewModel != null ? (TransitionFlags)_pointViewModel.EventEnable : _enrollmentViewModel.TransitionEvents;
            // Only the box that raised the event contributes its own checked state; for example,
            // model flags true, false, true and a click that unchecks the to-normal box give true,
            // false, false, which differs, so the action fires.
            bool toOffNormal = ReferenceEquals(sender, ToOffNormalCheckBox) ? ToOffNormalCheckBox.Checked : eventEnable.ToOffNormal;
            bool toFault = ReferenceEquals(sender, ToFaultCheckBox) ? ToFaultCheckBox.Checked : eventEnable.ToFault;
            bool toNormal = ReferenceEquals(sender, ToNormalCheckBox) ? ToNormalCheckBox.Checked : eventEnable.ToNormal;
            // A change that already matches the model, such as a box set by its binding, sends
            // nothing.
            if (toOffNormal != eventEnable.ToOffNormal || toFault != eventEnable.ToFault || toNormal != eventEnable.ToNormal)
            {
                // All three flags are sent together as one value, so one click writes the whole
                // set of transition flags.
                _action?.Invoke(_bindingPropertyName, GetEventEnableValue(toOffNormal, toFault, toNormal));
            }
        }


    }
}
