/*
 * Builds the ordered list of templates for an AI point's advanced-properties view from the
 * AiPointCheckoutViewModel this object holds. The starting list, checkout type, online flag and
 * builders come from the base class. GeneratePropertiesList adds a block of PresentValue and
 * Offset between separators for PresentValue checkouts, then General and Alarming sections in a
 * fixed order. Names come from nameof, and most alarm entries get a flag that is true only while
 * the controller is online and EventInhibit is 0.
 */
using System.Collections.Generic;
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using CheckoutType = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums.CheckoutType;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
    public class AdvancedAIPropertiesFactory : AdvancedPropertiesFactoryBase
    {
        /// <summary>
        /// View model that supplies the entry names and the EventInhibit value tested for the alarm
        /// flags; it is set once in the constructor.
        /// </summary>
        private AiPointCheckoutViewModel _pointViewModel;

        /// <summary>
        /// The online flag and point type are handed to the base constructor, which owns the
        /// _isControllerOnline and _chekoutType members read below.
        /// </summary>
        public AdvancedAIPropertiesFactory(AiPointCheckoutViewModel pointViewModel, bool isControllerOnline, Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums.DbPointType pointType) : base(isControllerOnline, pointType)
        {
            _pointViewModel = pointViewModel;
        }

        /// <summary>
        /// Appends onto the PrepareTemplateList result in source order, so the line order here is
        /// the entry order in the returned list.
        /// </summary>
        public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
        {
            var resultList = PrepareTemplateList();
            // For PresentValue checkouts the block holds two PresentValue-typed entries,
            // PresentValue and Offset; the other checkout types skip both separators.
            if (_chekoutType == CheckoutType.PresentValue)
            {
                resultList.Add(GenerateSeparator());
                resultList.Add(GenerateProperty(AdvancedPropertyType.PresentValue, nameof(_pointViewModel.PresentValue), false, InputTypes.NumberFlagDecimal));
                resultList.Add(GenerateProperty(AdvancedPropertyType.PresentValue, nameof(_pointViewModel.Offset), false, InputTypes.NumberFlagDecimal));
                resultList.Add(GenerateSeparator());
            }
            resultList.Add(GenerateSection(LocalizationManager.GetLocalizedString("APGeneralTitle", "")));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.InstanceId), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.ObjectId), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.Description), false, InputTypes.NumberFlagDecimal));
            // OutOfService is a dropdown whose choices come from GetDropdownValues, and its flag
            // depends on the online state only.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Dropdown, nameof(_pointViewModel.OutOfService), GetDropdownValues(AdvancedPropertyDropdownType.OutOfService), AdvancedPropertyDropdownType.OutOfService, _isControllerOnline));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.ControllerName), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.PlantName), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.EngineeringUnit), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.Characteristics), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.Reliability), false, InputTypes.NumberFlagDecimal));
            // MaxPresentValue and MinPresentValue are plain String entries passed false here, not
            // Double entries.
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.MaxPresentValue), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.MinPresentValue), false, InputTypes.NumberFlagDecimal));

            resultList.Add(GenerateSection(LocalizationManager.GetLocalizedString("APAlarmingTitle", "")));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Boolean, nameof(_pointViewModel.EventInhibit), false, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.TransitionEvents, nameof(_pointViewModel.TransitionEvents), false, InputTypes.NumberFlagDecimal));
            // Cov, TimeDelay, Deadband, the limits, EventEnable and NotifyType test online &&
            // EventInhibit == 0. Online with EventInhibit 0 gives true; EventInhibit 2 gives false
            // because the test is equality with 0.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.Cov), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Events, nameof(_pointViewModel.StatusFlags), false, InputTypes.NumberFlagDecimal));
            // TimeDelay takes InputTypes.ClassNumber, the number class without the decimal flag,
            // while the others take NumberFlagDecimal.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.TimeDelay), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.ClassNumber));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.Deadband), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            // LimitEnable depends only on the online flag, so it keeps its flag when EventInhibit
            // is nonzero while the High and Low limits beside it turn false.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Checkbox, nameof(_pointViewModel.LimitEnable), _isControllerOnline, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.HighLimit), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.Double, nameof(_pointViewModel.LowLimit), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.DoubleCheckbox, nameof(_pointViewModel.EventEnable), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.NotificationClass), false, InputTypes.NumberFlagDecimal));
            // NotifyType is a dropdown with choices from GetDropdownValues, gated like the limits
            // by the online and EventInhibit test.
            resultList.Add(GenerateProperty(AdvancedPropertyType.Dropdown, nameof(_pointViewModel.NotifyType), GetDropdownValues(AdvancedPropertyDropdownType.NotifyType), AdvancedPropertyDropdownType.NotifyType, _isControllerOnline && _pointViewModel.EventInhibit == 0));
            resultList.Add(GenerateProperty(AdvancedPropertyType.String, nameof(_pointViewModel.EventTimeStamps), false, InputTypes.NumberFlagDecimal));
            // AckedTransitions is passed false here, the same as TransitionEvents above.
            resultList.Add(GenerateProperty(AdvancedPropertyType.TransitionEvents, nameof(_pointViewModel.AckedTransitions), false, InputTypes.NumberFlagDecimal));

            return resultList;
        }
    }
}
