/*
 * Builds the ordered list of advanced-property row templates for an AO point checkout on Android.
 * The constructor passes the controller-online flag and point type to
 * AdvancedPropertiesFactoryBase and keeps the view model. GeneratePropertiesList starts from the
 * base's PrepareTemplateList and adds the Forced-only present value block. It then appends rows
 * under general, floating and alarming section headers. Each row is keyed by a view model property
 * name. Its boolean argument is false, the online flag, or the online flag combined with
 * EventInhibit being 0 at the moment the list is built.
 */
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using System.Collections.Generic;
using Interfaces = Honeywell.CPOpen.Tool.ICS.Interfaces;
using Presentation = Honeywell.CPOpen.Tool.ICS.Presentation;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
    /// <summary>
    /// Implements the factory for an AO point advanced properties information.
    /// </summary>
    public class AdvancedAOPropertiesFactory : AdvancedPropertiesFactoryBase
    {
        /// <summary>
        /// Only EventInhibit is read from this field in GeneratePropertiesList. Every read sits to
        /// the right of _isControllerOnline in an &amp;&amp; expression, so the view model is
        /// touched only when the controller is online.
        /// </summary>
        private AoPointCheckoutViewModel _pointViewModel;
        /// <summary>
        /// Creates an instance o class.
        /// </summary>
        /// <param name="pointViewModel">The point information.</param>
        /// <param name="pointType">The type of the point.</param>
        public AdvancedAOPropertiesFactory(AoPointCheckoutViewModel pointViewModel, bool isControllerOnline, Interfaces.Common.Enums.DbPointType pointType) : base(isControllerOnline, pointType)
        {
            _pointViewModel = pointViewModel;
        }

        /// <summary>
        /// Generates the AO point properties list.
        /// </summary>
        /// <returns>The point properties list.</returns>
        public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
        {
            // The base supplies the starting list, and every row below is appended after whatever
            // it already holds. The order of the Add calls is the order of the returned list, so
            // moving a call moves the row.
            List<AdvancedPropertyTemplate> advancedProperties = PrepareTemplateList();
            // Forced checkout puts three entries first: a separator, the PresentValue row of
            // Separation type, and a closing separator. Worked count: Forced adds 3 + 39
            // unconditional = 42 entries to the prepared list, Manage adds 1 + 39 = 40, and any
            // other checkout type adds 39.
            if (_chekoutType == Interfaces.Common.Enums.CheckoutType.Forced)
            {
                advancedProperties.Add(GenerateSeparator());
                // nameof turns the property into its bare name string at compile time, so renaming
                // the view model property changes the key this template carries.
                advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Separation, nameof(AoPointCheckoutViewModel.PresentValue), false, InputTypes.NumberFlagDecimal));
                advancedProperties.Add(GenerateSeparator());
            }
            // Section titles are looked up in LocalizationManager by the resource key name. The
            // header text follows the current localisation while the key stays fixed.
            advancedProperties.Add(GenerateSection(LocalizationManager.GetLocalizedString(nameof(Presentation.Resources.Strings.APGeneralTitle))));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.InstanceId), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.ObjectId), false, InputTypes.NumberFlagDecimal));
            // Only Manage checkout gets this PriorityArray row of PriorityArray type with the
            // online flag. The Text PriorityArray row further down is added for every checkout
            // type, so under Manage the name appears twice in the list.
            if (_chekoutType == Interfaces.Common.Enums.CheckoutType.Manage)
            {
                advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.PriorityArray, nameof(AoPointCheckoutViewModel.PriorityArray), _isControllerOnline, InputTypes.NumberFlagDecimal));
            }
			advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.Description), false, InputTypes.NumberFlagDecimal));
            // In this Dropdown overload the value list comes from GetDropdownValues for the
            // OutOfService type. The flag is the online state alone, not gated on EventInhibit.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Dropdown, nameof(AoPointCheckoutViewModel.OutOfService), GetDropdownValues(Presentation.Enums.AdvancedPropertyDropdownType.OutOfService), Presentation.Enums.AdvancedPropertyDropdownType.OutOfService, _isControllerOnline));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.ControllerName), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.PlantName), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.EngineeringUnit), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.Characteristics), false, InputTypes.NumberFlagDecimal));
            // NumberEdit rows pass _isControllerOnline where the surrounding Text rows pass false.
            // RelinquishDefault keeps NumberFlagDecimal, while OpenRunTime and CloseRunTime below
            // use Android's ClassNumber input type without the decimal flag.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.RelinquishDefault), _isControllerOnline, InputTypes.NumberFlagDecimal));
            // SafetyPosition passes null where the other dropdowns pass GetDropdownValues, so this
            // template receives only the dropdown type and no value list from this method.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Dropdown, nameof(AoPointCheckoutViewModel.SafetyPosition), null, Presentation.Enums.AdvancedPropertyDropdownType.SafetyPosition, _isControllerOnline));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.OpenRunTime), _isControllerOnline, InputTypes.ClassNumber));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.CloseRunTime), _isControllerOnline, InputTypes.ClassNumber));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.PriorityArray), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.MaxPresentValue), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.MinPresentValue), false, InputTypes.NumberFlagDecimal));
            // In the floating section, Hysterisis and PwmPeriod are online-gated number edits with
            // ClassNumber input. The rows after them through Reliability all pass false.
            advancedProperties.Add(GenerateSection(LocalizationManager.GetLocalizedString(nameof(Presentation.Resources.Strings.APFloatingTitle))));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.Hysterisis), _isControllerOnline, InputTypes.ClassNumber));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.PwmPeriod), _isControllerOnline, InputTypes.ClassNumber));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.UnderdriveRepeatCount), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.UnderdriveRepeatTime), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.PowerupSynchronization), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.Synchronization), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.Reliability), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateSection(LocalizationManager.GetLocalizedString(nameof(Presentation.Resources.Strings.APAlarmingTitle))));
            // EventInhibit and TransitionEvents pass false. From Cov onward the settable alarm
            // rows pass _isControllerOnline && EventInhibit == 0. Example: online with
            // EventInhibit 0 gives true, online with EventInhibit 1 gives false, and offline gives
            // false without reading the view model.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Radio, nameof(AoPointCheckoutViewModel.EventInhibit), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Checkboxes, nameof(AoPointCheckoutViewModel.TransitionEvents), false, InputTypes.NumberFlagDecimal));
			// The gate is evaluated once, when this line runs. A later change to EventInhibit
			// shows up only after GeneratePropertiesList is called again.
			advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.Cov), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.StatusFlags, nameof(AoPointCheckoutViewModel.StatusFlags), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.TimeDelay), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.ClassNumber));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.Deadband), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.LimitEnable, nameof(AoPointCheckoutViewModel.LimitEnable), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.HighLimit), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.LowLimit), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.EventEnable, nameof(AoPointCheckoutViewModel.EventEnable), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.NotificationClass), false, InputTypes.NumberFlagDecimal));
            // NotifyType is the one dropdown here that combines GetDropdownValues with the
            // EventInhibit gate.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Dropdown, nameof(AoPointCheckoutViewModel.NotifyType), GetDropdownValues(Presentation.Enums.AdvancedPropertyDropdownType.NotifyType), Presentation.Enums.AdvancedPropertyDropdownType.NotifyType, _isControllerOnline && _pointViewModel.EventInhibit == 0));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.EventTimeStamps), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Checkboxes, nameof(AoPointCheckoutViewModel.AckedTransitions), false, InputTypes.NumberFlagDecimal));

            // The method keeps no reference to the list; the caller owns it as built.
            return advancedProperties;
        }
    }
}
