/*
 * Builds the ordered list of templates for an MO point's advanced-properties view from the
 * MoPointCheckoutViewModel this object holds, with the starting list, checkout type, online flag
 * and builders taken from the base class. PresentValue checkouts get a PresentValue entry between
 * separators, and AllProperties checkouts get a Mode entry in the General section. That section
 * also lists RelinquishDefault and PriorityArray before Reliability. In the Alarming section only
 * TimeDelay, EventEnable and NotifyType depend on the controller being online and EventInhibit
 * being 0.
 */
using System.Collections.Generic;
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using CheckoutType = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums.CheckoutType;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
    public class AdvancedMOPropertiesFactory : AdvancedPropertiesFactoryBase
    {
        /// <summary>
        /// View model that names each entry and supplies EventInhibit for the alarm flags.
        /// </summary>
        private MoPointCheckoutViewModel _pointViewModel;

        public AdvancedMOPropertiesFactory(MoPointCheckoutViewModel pointViewModel, bool isControllerOnline, Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums.DbPointType pointType) : base(isControllerOnline, pointType)
        {
            _pointViewModel = pointViewModel;
        }

        /// <summary>
        /// The returned list is the PrepareTemplateList result with entries appended in source
        /// order, so reordering lines reorders the entries.
        /// </summary>
        public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
        {
            var resultList = PrepareTemplateList();
            // Only PresentValue checkouts get the leading PresentValue entry and its two
            // separators.
            if (_chekoutType == CheckoutType.PresentValue)
            {
                resultList.Add(GenerateSeparator());
                resultList.Add(GenerateProperty(AdvancedPropertyType.PresentValue, nameof(_pointViewModel.PresentValue), false, InputTypes.NumberFlagDecimal));
                resultList.Add(GenerateSeparator());
            }
            resultList.Add(GenerateSection(LocalizationManager.GetLocalizedString("APGeneralTitle", "")));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.InstanceId), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.ObjectId), false, InputTypes.NumberFlagDecimal));
            // Mode appears only for AllProperties checkouts, after ObjectId; the same field
            // decides both branches, so at most one of them adds entries.
            if (_chekoutType == CheckoutType.AllProperties)
            {
                resultList.Add(GenerateProperty(AdvancedPropertyType.Mode, nameof(_pointViewModel.Mode), _isControllerOnline, InputTypes.NumberFlagDecimal));
            }
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.Description), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Dropdown, nameof(_pointViewModel.OutOfService), GetDropdownValues(AdvancedPropertyDropdownType.OutOfService), AdvancedPropertyDropdownType.OutOfService, _isControllerOnline));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.StateText), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.ControllerName), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.PlantName), false, InputTypes.NumberFlagDecimal));
            // RelinquishDefault passes null instead of GetDropdownValues, so its choices are not
            // set here; the flag is the online state.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Dropdown, nameof(_pointViewModel.RelinquishDefault), null, AdvancedPropertyDropdownType.RelinquishDefault, _isControllerOnline));
            // PriorityArray is a String entry passed false and placed before Reliability.
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.PriorityArray), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.Reliability), false, InputTypes.NumberFlagDecimal));

            resultList.Add(GenerateSection(LocalizationManager.GetLocalizedString("APAlarmingTitle", "")));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Boolean, nameof(_pointViewModel.EventInhibit), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.TransitionEvents, nameof(_pointViewModel.TransitionEvents), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Events, nameof(_pointViewModel.StatusFlags), false, InputTypes.NumberFlagDecimal));
            // TimeDelay uses ClassNumber input, and with EventEnable and NotifyType it is true
            // only when online with EventInhibit 0, for example false when EventInhibit is 1.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.TimeDelay), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.ClassNumber));
            resultList.Add(GenerateProperty(AdvancedPropertyType.DoubleCheckbox, nameof(_pointViewModel.EventEnable), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.NotificationClass), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Dropdown, nameof(_pointViewModel.NotifyType), GetDropdownValues(AdvancedPropertyDropdownType.NotifyType), AdvancedPropertyDropdownType.NotifyType, _isControllerOnline && _pointViewModel.EventInhibit == 0));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.EventTimeStamps), false, InputTypes.NumberFlagDecimal));
            // AckedTransitions is passed false, matching TransitionEvents.
            resultList.Add(GenerateProperty(AdvancedPropertyType.TransitionEvents, nameof(_pointViewModel.AckedTransitions), false, InputTypes.NumberFlagDecimal));

            return resultList;
        }
    }
}
