/*
 * Builds the ordered advanced-property row templates for an AV point checkout, following the same
 * base-class flow as the AO factory: PrepareTemplateList, an optional Forced present value block,
 * then general and alarming sections. There is no floating section. The AV-specific MappedToModbus
 * row is named from AvPointCheckoutViewModel, and the other names come from
 * AoPointCheckoutViewModel through nameof. Edit-type rows depend on the controller-online flag,
 * and alarm settings also on EventInhibit being 0 when the list is built.
 */
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using System.Collections.Generic;
using Interfaces = Honeywell.CPOpen.Tool.ICS.Interfaces;
using Presentation = Honeywell.CPOpen.Tool.ICS.Presentation;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
    /// <summary>
    /// Implements the factory for an AV point advanced properties information.
    /// </summary>
    public class AdvancedAVPropertiesFactory : AdvancedPropertiesFactoryBase
    {
        /// <summary>
        /// This field has no access modifier, so it is private. Only its EventInhibit is read, and
        /// only after _isControllerOnline has tested true.
        /// </summary>
        AvPointCheckoutViewModel _pointViewModel;
        /// <summary>
        /// Creates an instance o class.
        /// </summary>
        /// <param name="pointViewModel">The point information.</param>
        /// <param name="pointType">The type of the point.</param>
        public AdvancedAVPropertiesFactory(AvPointCheckoutViewModel pointViewModel, bool isControllerOnline, Interfaces.Common.Enums.DbPointType pointType) : base(isControllerOnline, pointType)
        {
            _pointViewModel = pointViewModel;
        }

        /// <summary>
        /// Generates the AV point properties list.
        /// </summary>
        /// <returns>The point properties list.</returns>
        public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
        {
            // Entries are appended to the prepared list in call order. Worked count: this method
            // adds 28 entries for most checkout types, 31 under Forced and 29 under Manage.
            List<AdvancedPropertyTemplate> advancedProperties = PrepareTemplateList();
            // Forced checkout brackets the PresentValue row, of Separation type, between two
            // separators at the head of the appended rows.
            if (_chekoutType == Interfaces.Common.Enums.CheckoutType.Forced)
            {
                advancedProperties.Add(GenerateSeparator());
                // nameof yields only the member name, so the key stored here is "PresentValue"
                // whichever view model class the expression names.
                advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Separation, nameof(AoPointCheckoutViewModel.PresentValue), false, InputTypes.NumberFlagDecimal));
                advancedProperties.Add(GenerateSeparator());
            }
            advancedProperties.Add(GenerateSection(LocalizationManager.GetLocalizedString(nameof(Presentation.Resources.Strings.APGeneralTitle))));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.InstanceId), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.ObjectId), false, InputTypes.NumberFlagDecimal));
            // Only Manage adds the PriorityArray-type row with the online flag. The Text
            // PriorityArray row below is added unconditionally, so under Manage the name appears
            // twice.
            if (_chekoutType == Interfaces.Common.Enums.CheckoutType.Manage)
            {
                advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.PriorityArray, nameof(AoPointCheckoutViewModel.PriorityArray), _isControllerOnline, InputTypes.NumberFlagDecimal));
            }
			advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.Description), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Dropdown, nameof(AoPointCheckoutViewModel.OutOfService), GetDropdownValues(Presentation.Enums.AdvancedPropertyDropdownType.OutOfService), Presentation.Enums.AdvancedPropertyDropdownType.OutOfService, _isControllerOnline));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.ControllerName), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.PlantName), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.EngineeringUnit), false, InputTypes.NumberFlagDecimal));
            // RelinquishDefault is the only NumberEdit in the general section. It is gated on the
            // online flag alone, not on EventInhibit.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.RelinquishDefault), _isControllerOnline, InputTypes.NumberFlagDecimal));
            // MappedToModbus is taken from AvPointCheckoutViewModel and shown as a Text row with
            // false, like the other read-out fields.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AvPointCheckoutViewModel.MappedToModbus), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.PriorityArray), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.MaxPresentValue), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.MinPresentValue), false, InputTypes.NumberFlagDecimal));
            // The alarming section follows the general one directly. Every row from Cov through
            // EventEnable, plus NotifyType, passes both an online controller and EventInhibit
            // equal to 0; for example, online with EventInhibit 2 gives false.
            advancedProperties.Add(GenerateSection(LocalizationManager.GetLocalizedString(nameof(Presentation.Resources.Strings.APAlarmingTitle))));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Radio, nameof(AoPointCheckoutViewModel.EventInhibit), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Checkboxes, nameof(AoPointCheckoutViewModel.TransitionEvents), false, InputTypes.NumberFlagDecimal));
			advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.Cov), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.StatusFlags, nameof(AoPointCheckoutViewModel.StatusFlags), false, InputTypes.NumberFlagDecimal));
            // TimeDelay uses ClassNumber input without the decimal flag, unlike the other number
            // edits in this section.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.TimeDelay), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.ClassNumber));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.Deadband), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.LimitEnable, nameof(AoPointCheckoutViewModel.LimitEnable), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.HighLimit), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.LowLimit), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.EventEnable, nameof(AoPointCheckoutViewModel.EventEnable), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.NotificationClass), false, InputTypes.NumberFlagDecimal));
            // The NotifyType dropdown gets its values from GetDropdownValues and uses the same
            // combined gate as the number edits above it.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Dropdown, nameof(AoPointCheckoutViewModel.NotifyType), GetDropdownValues(Presentation.Enums.AdvancedPropertyDropdownType.NotifyType), Presentation.Enums.AdvancedPropertyDropdownType.NotifyType, _isControllerOnline && _pointViewModel.EventInhibit == 0));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.EventTimeStamps), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Checkboxes, nameof(AoPointCheckoutViewModel.AckedTransitions), false, InputTypes.NumberFlagDecimal));

            // The list is returned as built, in the order of the Add calls above.
            return advancedProperties;
        }
    }
}
