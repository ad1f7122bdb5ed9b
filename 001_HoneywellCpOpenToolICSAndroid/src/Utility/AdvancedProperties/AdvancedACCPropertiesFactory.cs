/*
 * Builds the ordered list of templates for an ACC point's advanced-properties view from the
 * AccPointCheckoutViewModel this object holds. The base class supplies the starting list, the
 * checkout type, the online flag and the template builders. GeneratePropertiesList adds a
 * PresentValue block wrapped in separators for PresentValue checkouts, then a General section and
 * an Alarming section. Each entry is named with nameof, so the template carries the view-model
 * property's name as a string and follows it through renames. Most alarm entries get a flag that
 * is true only while the controller is online and EventInhibit is 0.
 */
using System.Collections.Generic;
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using CheckoutType = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums.CheckoutType;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
    public class AdvancedACCPropertiesFactory : AdvancedPropertiesFactoryBase
    {
        /// <summary>
        /// View model whose property names label the templates and whose EventInhibit value decides
        /// the flags on most alarm entries; it is set once in the constructor.
        /// </summary>
        private AccPointCheckoutViewModel _pointViewModel;

        /// <summary>
        /// The online flag and point type go to the base constructor; _isControllerOnline and
        /// _chekoutType, read below, are base members.
        /// </summary>
        public AdvancedACCPropertiesFactory(AccPointCheckoutViewModel pointViewModel, bool isControllerOnline, Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums.DbPointType pointType) : base(isControllerOnline, pointType)
        {
            _pointViewModel = pointViewModel;
        }

        /// <summary>
        /// Entries are appended in source order after whatever PrepareTemplateList returns, so
        /// moving a line moves that entry in the result. EventInhibit is read while this method
        /// runs, so the flags reflect its value at call time and need another call to pick up a
        /// change.
        /// </summary>
        public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
        {
            var resultList = PrepareTemplateList();
            // Only the PresentValue checkout type gets the PresentValue entry, set between two
            // separators ahead of the General header; other checkout types start directly at that
            // header.
            if (_chekoutType == CheckoutType.PresentValue)
            {
                resultList.Add(GenerateSeparator());
                resultList.Add(GenerateProperty(AdvancedPropertyType.PresentValue, nameof(_pointViewModel.PresentValue), false, InputTypes.NumberFlagDecimal));
                resultList.Add(GenerateSeparator());
            }
            // Section titles come from localized resource keys, with an empty string passed as the
            // second argument to GetLocalizedString.
            resultList.Add(GenerateSection(LocalizationManager.GetLocalizedString("APGeneralTitle", "")));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.InstanceId), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.ObjectId), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.Description), false, InputTypes.NumberFlagDecimal));
            // OutOfService uses the dropdown overload: its choices come from GetDropdownValues and
            // its flag is the online state alone, not gated by EventInhibit.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Dropdown, nameof(_pointViewModel.OutOfService), GetDropdownValues(AdvancedPropertyDropdownType.OutOfService), AdvancedPropertyDropdownType.OutOfService, _isControllerOnline));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.ControllerName), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.PlantName), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.EngineeringUnit), false, InputTypes.NumberFlagDecimal));
            // PulseRate and ValueSet are typed Double, but like the String entries around them
            // they are passed false.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.PulseRate), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.Scale), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.PreScale), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.ValueSet), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.Reliability), false, InputTypes.NumberFlagDecimal));

            resultList.Add(GenerateSection(LocalizationManager.GetLocalizedString("APAlarmingTitle", "")));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Boolean, nameof(_pointViewModel.EventInhibit), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.TransitionEvents, nameof(_pointViewModel.TransitionEvents), false, InputTypes.NumberFlagDecimal));
            // From here the alarm limits, delay, enables and notify type share one condition:
            // online with EventInhibit 0 gives true, while EventInhibit 1 or an offline controller
            // gives false. EventInhibit's own entry is passed false.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.MaxPresentValue), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.LimitMonitoringInterval), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Events, nameof(_pointViewModel.StatusFlags), false, InputTypes.NumberFlagDecimal));
            // TimeDelay is the only entry here that uses InputTypes.ClassNumber, Android's number
            // class without the decimal flag, instead of NumberFlagDecimal.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.TimeDelay), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.ClassNumber));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Checkbox, nameof(_pointViewModel.LimitEnable), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.HighLimit), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.LowLimit), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.DoubleCheckbox, nameof(_pointViewModel.EventEnable), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.NotificationClass), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Dropdown, nameof(_pointViewModel.NotifyType), GetDropdownValues(AdvancedPropertyDropdownType.NotifyType), AdvancedPropertyDropdownType.NotifyType, _isControllerOnline && _pointViewModel.EventInhibit == 0));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.EventTimeStamps), false, InputTypes.NumberFlagDecimal));
            // AckedTransitions carries the same online-and-not-inhibited flag as the limits, so it
            // differs from the other transition entry above, which is passed false.
            resultList.Add(GenerateProperty(AdvancedPropertyType.TransitionEvents, nameof(_pointViewModel.AckedTransitions), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            // EventEnrollment uses the two-argument overload, so this method gives it no flag and
            // no input type.
            resultList.Add(GenerateProperty(AdvancedPropertyType.CB_TYPE3, nameof(_pointViewModel.EventEnrollment)));
            return resultList;
        }
    }
}
