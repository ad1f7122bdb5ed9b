/*
 * Shows one advanced property as a label and a spinner, fills the spinner with choices picked by
 * the template's dropdown type, and writes the user's choice back through the action callback.
 * SetData must run first: it stores the view model, point type and callback, builds the option
 * list, sets the adapter and hooks ItemSelected. The option list comes from the mapper's safety
 * positions, from the model's semicolon-separated state text, or from the template's own values.
 * When the template names a property, a one-way binding turns the model value into a position
 * through UpdateSpinnerSelection and moves the spinner there. The _ignoreItemSelected flag
 * swallows the event raised by such programmatic moves, so UpdateAdvancedPropertyValue sends a
 * value only when the user's pick differs from the model.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Support.V4.Content;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CpOpen.Tool.ICS.Android.Adapters;
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Helpers;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.AdvancedProperty;
namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Row holder for dropdown-type advanced properties; SetData rebuilds its list, adapter and
    /// binding so a recycled holder can be bound to another template.
    /// </summary>
    public class APDropdownViewHolder : APBaseViewHolder
    {
        public TextView PropertyNameTextView { get; private set; }

        public Spinner PropertyValueSpinner { get; private set; }


        #region private variables
        private AdvancedPropertyDropdownType _dropdownType;
        /// <summary>
        /// Set before a programmatic selection change and consumed by the next ItemSelected
        /// callback, which then returns without writing anything.
        /// </summary>
        private bool _ignoreItemSelected = true;
        private PointCheckoutBase _pointViewModel;
        /// <summary>
        /// Display strings in spinner order; for the safety-position type, position n here is the
        /// same item as position n in _safetyList.
        /// </summary>
        private List<string> _dropdownData;
        /// <summary>
        /// Id and name pairs for safety positions, kept so a chosen position maps back to its Id
        /// rather than its text.
        /// </summary>
        private List<FilterData> _safetyList;
        /// <summary>
        /// Spinner position computed from the bound model value by UpdateSpinnerSelection.
        /// </summary>
        private int _selectedIndex;
        #endregion
        public APDropdownViewHolder(View itemView) : base(itemView)
        {
            this.PropertyNameTextView = itemView.FindViewById<TextView>(Resource.Id.tv_label);
            this.PropertyValueSpinner = itemView.FindViewById<Spinner>(Resource.Id.spinner_advanced_property_value);
        }

        /// <summary>
        /// Only the property label is given the asset font.
        /// </summary>
        protected override void SetTypeface()
        {
            using (var tf = global::Android.Graphics.Typeface.CreateFromAsset(global::Android.App.Application.Context.Assets, "fonts/HoneywellSans-Medium.otf"))
            {
                PropertyNameTextView.Typeface = tf;
            }
        }

        public override void SetData(AdvancedPropertyDropdownTemplate template, PointCheckoutBase pointViewModel, Action<string, dynamic> action = null)
        {
            base.SetData(template, pointViewModel, action);
            _pointViewModel = pointViewModel;
            _pointType = template.PointType;
            _action = action;
            _dropdownType = template.DropdownType;
            // Reset because the spinner reports its initial selection once the new adapter is in
            // place, and that event must not be taken as a user edit.
            _ignoreItemSelected = true;
            // The list must exist before the adapter is built; for NotificationClass, AlarmList
            // and OutOfServiceList the template's values are used as given, so their order must
            // match the positions UpdateSpinnerSelection computes.
            switch (_dropdownType)
            {
                case AdvancedPropertyDropdownType.SafetyPositionList:
                    InitSafetyPositionList();
                    break;
                case AdvancedPropertyDropdownType.RelinqushList:
                    InitRelinquishList();
                    break;
                case AdvancedPropertyDropdownType.NotificationClass:
                case AdvancedPropertyDropdownType.AlarmList:
                case AdvancedPropertyDropdownType.OutOfServiceList:
                    _dropdownData = template.DropdownValues;
                    break;
            }

            PropertyNameTextView.Text = template.Title;
            var dropdownAdapter = new SpinnerCustomAdapter(global::Android.App.Application.Context, Resource.Layout.list_spinner_item, _dropdownData, template.IsEditable);
            // Editable rows and read-only rows get different item text colors.
            dropdownAdapter.ItemOnlineColor = template.IsEditable ? new Color(ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.hc_content_text_onlinebackground)) : new Color(ContextCompat.GetColor(global::Android.App.Application.Context, Resource.Color.content_text_onlinebackground));
            PropertyValueSpinner.Adapter = dropdownAdapter;
            PropertyValueSpinner.Enabled = template.IsEditable;
            // Removing before adding leaves one handler when a recycled holder is bound again.
            PropertyValueSpinner.ItemSelected -= UpdateAdvancedPropertyValue;
            PropertyValueSpinner.ItemSelected += UpdateAdvancedPropertyValue;

            if (!string.IsNullOrEmpty(template.PropertyName))
            {
                _binding = null;
                _binding = new Binding<object, string>(pointViewModel, template.PropertyName, PropertyNameTextView, nameof(PropertyNameTextView.Text), BindingMode.OneWay);
                // On each change of the bound property the value becomes a position; if the
                // spinner shows another position, the flag is set first so the ItemSelected raised
                // by SetSelection is swallowed. The label text itself stays the template title.
                _binding.ConvertSourceToTarget(new Func<object, string>(arg =>
                {
                    this.UpdateSpinnerSelection(arg);
                    if (_selectedIndex != PropertyValueSpinner.SelectedItemPosition)
                    {
                        _ignoreItemSelected = true;
                        PropertyValueSpinner.SetSelection(this._selectedIndex);
                    }

                    return template.Title;
                }));
                // The same conversion is kept in _converters as well.
                _converters.Add(new Func<object, string>(arg =>
                {
                    this.UpdateSpinnerSelection(arg);
                    if (_selectedIndex != PropertyValueSpinner.SelectedItemPosition)
                    {
                        _ignoreItemSelected = true;
                        PropertyValueSpinner.SetSelection(this._selectedIndex);
                    }

                    return template.Title;
                }));
            }
        }

        /// <summary>
        /// Builds the safety options from the mapper's Id-to-name dictionary for analog and binary
        /// outputs, keeping one order for both lists so spinner position n is _safetyList[n].
        /// </summary>
        private void InitSafetyPositionList()
        {
            Dictionary<int, string> safetyPositions = null;
            switch (_pointType)
            {
                case DbPointType.AnalogOutput:
                    safetyPositions = PointTypeMapperHelper.GetAoSafetyPositions();
                    break;
                case DbPointType.BinaryOutput:
                    safetyPositions = PointTypeMapperHelper.GetBoSafetyPositions();
                    break;
            }
            _safetyList = safetyPositions.ToList().Select(x => new FilterData(x.Key, x.Value)).ToList();
            _dropdownData = new List<string>();
            foreach (FilterData item in _safetyList)
            {
                _dropdownData.Add(item.Name);
            }
        }

        /// <summary>
        /// Splits the model's state text on semicolons and appends each option's number;
        /// multi-state types count from 1, so "Off;On" on a binary point gives "Off (0)" and "On
        /// (1)", while "Low;Mid;High" on a multi-state value gives "Low (1)", "Mid (2)" and "High
        /// (3)". Null or empty state text gives an empty list.
        /// </summary>
        private void InitRelinquishList()
        {
            string enumString = string.Empty;
            int offset = 0;
            switch (_pointType)
            {
                case DbPointType.BinaryOutput:
                    enumString = (_pointViewModel as BoPointCheckoutViewModel).StateText;
                    break;
                case DbPointType.BinaryValue:
                    enumString = (_pointViewModel as BvPointCheckoutViewModel).StateText;
                    break;
                case DbPointType.MultiStateValue:
                    offset = 1;
                    enumString = (_pointViewModel as MvPointCheckoutViewModel).StateText;
                    break;
                case DbPointType.MultiStateInput:
                    offset = 1;
                    enumString = (_pointViewModel as MiPointCheckoutViewModel).StateText;
                    break;
                case DbPointType.MultiStateOutput:
                    offset = 1;
                    enumString = (_pointViewModel as MoPointCheckoutViewModel).StateText;
                    break;
            }
            if (!string.IsNullOrEmpty(enumString))
            {
                string[] displayString = enumString.Split(';');
                for (int i = 0; i < displayString.Length; i++)
                {
                    displayString[i] = string.Format("{0} ({1})", displayString[i], i + offset);
                }
                _dropdownData = displayString.ToList();
            }
            else
            {
                _dropdownData = new List<string>();
            }
        }

        /// <summary>
        /// Maps a bound model value to a spinner position, starting from 0; NotificationClass puts
        /// Alarm at 0 and any other type at 1, OutOfServiceList puts true at 0 and false at 1, and
        /// AlarmList and SafetyPositionList use the integer value as the position.
        /// </summary>
        private void UpdateSpinnerSelection(object arg)
        {
            _selectedIndex = 0;
            switch (_dropdownType)
            {
                case AdvancedPropertyDropdownType.AlarmList:
                    _selectedIndex = TypeCast.ToInt(arg);
                    break;
                case AdvancedPropertyDropdownType.NotificationClass:
                    _selectedIndex = (NotifyType)arg == NotifyType.Alarm ? 0 : 1;
                    break;
                case AdvancedPropertyDropdownType.OutOfServiceList:
                    _selectedIndex = (bool)arg ? 0 : 1;
                    break;
                case AdvancedPropertyDropdownType.RelinqushList:
                    Int32.TryParse(arg.ToString(), out int index);
                    // Multi-state relinquish values at or above 1 step down one place, so a value
                    // of 3 selects position 2. Binary values map straight to their position. A 0
                    // or an unparsable value stays at position 0.
                    bool isMultiState = _pointType == DbPointType.MultiStateValue || _pointType == DbPointType.MultiStateInput || _pointType == DbPointType.MultiStateOutput;
                    _selectedIndex = isMultiState && index > 0 ? --index : index;
                    break;
                case AdvancedPropertyDropdownType.SafetyPositionList:
                    _selectedIndex = TypeCast.ToInt(arg);
                    break;
            }
        }

        /// <summary>
        /// Turns a user's pick into a property write: each case reads the model's current value and
        /// calls the action with the property name and new value only when they differ, so picking
        /// the current value again sends nothing.
        /// </summary>
        private void UpdateAdvancedPropertyValue(object sender, global::Android.Widget.AdapterView.ItemSelectedEventArgs e)
        {
            // Consumes one suppressed event; clearing the flag lets the next pick through.
            if (_ignoreItemSelected)
            {
                _ignoreItemSelected = false;
                return;
            }

            int index = e.Position;

            switch (_dropdownType)
            {
                // The position itself is the alarm value and is compared as text, so position 1
                // matches an AlarmValue of "1".
                case AdvancedPropertyDropdownType.AlarmList:
                    string currentValue = null;
                    switch (_pointType)
                    {
                        case DbPointType.BinaryInput:
                            currentValue = (_pointViewModel as BiPointCheckoutViewModel).AlarmValue;
                            break;
                        case DbPointType.BinaryValue:
                            currentValue = (_pointViewModel as BvPointCheckoutViewModel).AlarmValue;
                            break;
                    }
                    if (index.ToString() != currentValue)
                    {
                        _action?.Invoke("AlarmValue", index);
                    }
                    break;
                case AdvancedPropertyDropdownType.NotificationClass:
                    // The position is compared with the integer value of the model's NotifyType.
                    if (index != (int)_pointViewModel.NotifyType)
                    {
                        _action?.Invoke("NotifyType", index);
                    }
                    break;
                case AdvancedPropertyDropdownType.OutOfServiceList:
                    // The chosen display text is turned into a bool only for the comparison; the
                    // text itself is what gets sent.
                    if (TypeCast.StringToBool(_dropdownData[index]) != _pointViewModel.OutOfService)
                    {
                        _action?.Invoke("OutOfService", _dropdownData[index]);
                    }
                    break;
                case AdvancedPropertyDropdownType.RelinqushList:
                    string relinquishDefault = null;
                    switch (_pointType)
                    {
                        case DbPointType.BinaryOutput:
                            relinquishDefault = (_pointViewModel as BoPointCheckoutViewModel).RelinquishDefault;
                            break;
                        case DbPointType.BinaryValue:
                            relinquishDefault = (_pointViewModel as BvPointCheckoutViewModel).RelinquishDefault;
                            break;
                        case DbPointType.MultiStateOutput:
                            // Shifts the position back up by one, reversing
                            // UpdateSpinnerSelection, so position 2 is sent as 3.
                            index++;
                            relinquishDefault = (_pointViewModel as MoPointCheckoutViewModel).RelinquishDefault;
                            break;
                        case DbPointType.MultiStateValue:
                            index++;
                            relinquishDefault = (_pointViewModel as MvPointCheckoutViewModel).RelinquishDefault;
                            break;
                    }
                    if (index.ToString() != relinquishDefault)
                    {
                        _action?.Invoke("RelinquishDefault", index);
                    }
                    break;
                case AdvancedPropertyDropdownType.SafetyPositionList:
                    // The safety Id, not the spinner position, is compared and sent; an item whose
                    // Id is 4 ends the case without any write.
                    var safetyItem = _safetyList[index];
                    if (safetyItem == null || safetyItem.Id == 4)
                    {
                        break;
                    }
                    string strSafety = null;
                    switch (_pointType)
                    {
                        case DbPointType.AnalogOutput:
                            strSafety = (_pointViewModel as AoPointCheckoutViewModel).SafetyPosition;
                            break;
                        case DbPointType.BinaryOutput:
                            strSafety = (_pointViewModel as BoPointCheckoutViewModel).SafetyPosition;
                            break;
                    }
                    if (safetyItem.Id != TypeCast.ToInt(strSafety))
                    {
                        _action?.Invoke("SafetyPosition", safetyItem.Id);
                    }
                    break;
            }
        }
    }
}
