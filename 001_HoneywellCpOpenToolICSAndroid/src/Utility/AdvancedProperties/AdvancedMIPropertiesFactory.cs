/*
 * Builds the ordered list of templates for an MI point's advanced-properties view from the
 * MiPointCheckoutViewModel this object holds. The base class provides the starting list, checkout
 * type, online flag and builders. The checkout type is tested twice: PresentValue adds a
 * separator-wrapped PresentValue entry at the top, and AllProperties adds a Mode entry inside the
 * General section. Alarm entries follow, and only TimeDelay, EventEnable and NotifyType are gated
 * by the online state and EventInhibit being 0.
 */
using System.Collections.Generic;
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using CheckoutType = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums.CheckoutType;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
    public class AdvancedMIPropertiesFactory : AdvancedPropertiesFactoryBase
    {
        /// <summary>
        /// View model whose property names label the entries and whose EventInhibit value is tested
        /// for the alarm flags.
        /// </summary>
        private MiPointCheckoutViewModel _pointViewModel;

        public AdvancedMIPropertiesFactory(MiPointCheckoutViewModel pointViewModel, bool isControllerOnline, Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums.DbPointType pointType) : base(isControllerOnline, pointType)
        {
            _pointViewModel = pointViewModel;
        }

        /// <summary>
        /// Entries go after the PrepareTemplateList result in source order; flags use EventInhibit
        /// as it stands when this method runs.
        /// </summary>
        public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
        {
            var resultList = PrepareTemplateList();
            // PresentValue checkouts get one PresentValue entry between separators before the
            // General header.
            if (_chekoutType == CheckoutType.PresentValue)
            {
                resultList.Add(GenerateSeparator());
                resultList.Add(GenerateProperty(AdvancedPropertyType.PresentValue, nameof(_pointViewModel.PresentValue), false, InputTypes.NumberFlagDecimal));
                resultList.Add(GenerateSeparator());
            }
            resultList.Add(GenerateSection(LocalizationManager.GetLocalizedString("APGeneralTitle", "")));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.InstanceId), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.ObjectId), false, InputTypes.NumberFlagDecimal));
            // Mode is added only for AllProperties checkouts, between ObjectId and Description.
            // Because _chekoutType holds one value, a list never has both the PresentValue block
            // and the Mode entry.
            if (_chekoutType == CheckoutType.AllProperties)
            {
                resultList.Add(GenerateProperty(AdvancedPropertyType.Mode, nameof(_pointViewModel.Mode), _isControllerOnline, InputTypes.NumberFlagDecimal));
            }
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.Description), false, InputTypes.NumberFlagDecimal));
            // OutOfService takes its choices from GetDropdownValues and its flag from the online
            // state alone.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Dropdown, nameof(_pointViewModel.OutOfService), GetDropdownValues(AdvancedPropertyDropdownType.OutOfService), AdvancedPropertyDropdownType.OutOfService, _isControllerOnline));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.StateText), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.ControllerName), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.PlantName), false, InputTypes.NumberFlagDecimal));
            // RelinquishDefault passes null where the other dropdowns pass GetDropdownValues, so
            // this method supplies no choices for it; its flag is the online state.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Dropdown, nameof(_pointViewModel.RelinquishDefault), null, AdvancedPropertyDropdownType.RelinquishDefault, _isControllerOnline));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.Reliability), false, InputTypes.NumberFlagDecimal));

            resultList.Add(GenerateSection(LocalizationManager.GetLocalizedString("APAlarmingTitle", "")));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Boolean, nameof(_pointViewModel.EventInhibit), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.TransitionEvents, nameof(_pointViewModel.TransitionEvents), false, InputTypes.NumberFlagDecimal));
            // AlarmValues and FaultValues are Double entries with ClassNumber input and flag
            // false.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.AlarmValues), false, InputTypes.ClassNumber));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.FaultValues), false, InputTypes.ClassNumber));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Events, nameof(_pointViewModel.StatusFlags), false, InputTypes.NumberFlagDecimal));
            // TimeDelay, EventEnable and NotifyType get true only if the controller is online and
            // EventInhibit is 0; EventInhibit 1 turns all three false.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.TimeDelay), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.ClassNumber));
            resultList.Add(GenerateProperty(AdvancedPropertyType.DoubleCheckbox, nameof(_pointViewModel.EventEnable), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.NotificationClass), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Dropdown, nameof(_pointViewModel.NotifyType), GetDropdownValues(AdvancedPropertyDropdownType.NotifyType), AdvancedPropertyDropdownType.NotifyType, _isControllerOnline && _pointViewModel.EventInhibit == 0));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.EventTimeStamps), false, InputTypes.NumberFlagDecimal));
            // AckedTransitions is passed false, like TransitionEvents.
            resultList.Add(GenerateProperty(AdvancedPropertyType.TransitionEvents, nameof(_pointViewModel.AckedTransitions), false, InputTypes.NumberFlagDecimal));

            return resultList;
        }
    }
}
