/*
 * Builds the ordered advanced-property row templates for a BI point checkout through the shared
 * base. It starts from PrepareTemplateList, adds the Forced present value block when that checkout
 * type applies, then appends the general and alarming sections. Binary-specific rows (state,
 * active and inactive texts, alarm value, and two CB_TYPE3 rows) are named from
 * BiPointCheckoutViewModel. There is no Manage-only branch and no floating section. Apart from the
 * flagless CB_TYPE3 rows, the only rows given a flag other than false are OutOfService and the
 * alarm settings gated on EventInhibit.
 */
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using System.Collections.Generic;
using Interfaces = Honeywell.CPOpen.Tool.ICS.Interfaces;
using Presentation = Honeywell.CPOpen.Tool.ICS.Presentation;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
    /// <summary>
    /// Implements the factory for a BI point advanced properties information.
    /// </summary>
    public class AdvancedBIPropertiesFactory : AdvancedPropertiesFactoryBase
    {
        /// <summary>
        /// This field is private by default. Only its EventInhibit is read, and only when the
        /// controller is online.
        /// </summary>
        BiPointCheckoutViewModel _pointViewModel;
        /// <summary>
        /// Creates an instance o class.
        /// </summary>
        /// <param name="pointViewModel">The point information.</param>
        /// <param name="pointType">The type of the point.</param>
        public AdvancedBIPropertiesFactory(BiPointCheckoutViewModel pointViewModel, bool isControllerOnline, Interfaces.Common.Enums.DbPointType pointType) : base(isControllerOnline, pointType)
        {
            _pointViewModel = pointViewModel;
        }

        /// <summary>
        /// Generates the BI point properties list.
        /// </summary>
        /// <returns>The point properties list.</returns>
        public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
        {
            // Rows are appended after the prepared entries in call order. Worked count: 24 entries
            // for most checkout types and 27 under Forced; Manage adds nothing extra here.
            List<AdvancedPropertyTemplate> advancedProperties = PrepareTemplateList();
            // Forced checkout adds a separator, the PresentValue row of Separation type, and
            // another separator ahead of the general section.
            if (_chekoutType == Interfaces.Common.Enums.CheckoutType.Forced)
            {
                advancedProperties.Add(GenerateSeparator());
                advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Separation, nameof(AoPointCheckoutViewModel.PresentValue), false, InputTypes.NumberFlagDecimal));
                advancedProperties.Add(GenerateSeparator());
            }
            advancedProperties.Add(GenerateSection(LocalizationManager.GetLocalizedString(nameof(Presentation.Resources.Strings.APGeneralTitle))));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.InstanceId), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.ObjectId), false, InputTypes.NumberFlagDecimal));
			advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.Description), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Dropdown, nameof(AoPointCheckoutViewModel.OutOfService), GetDropdownValues(Presentation.Enums.AdvancedPropertyDropdownType.OutOfService), Presentation.Enums.AdvancedPropertyDropdownType.OutOfService, _isControllerOnline));
            // StateText, and InActiveText and ActiveText below, come from the BI view model and
            // are Text rows passed false.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(BiPointCheckoutViewModel.StateText), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.ControllerName), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.PlantName), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(BiPointCheckoutViewModel.InActiveText), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(BiPointCheckoutViewModel.ActiveText), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.Reliability), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateSection(LocalizationManager.GetLocalizedString(nameof(Presentation.Resources.Strings.APAlarmingTitle))));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Radio, nameof(AoPointCheckoutViewModel.EventInhibit), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Checkboxes, nameof(AoPointCheckoutViewModel.TransitionEvents), false, InputTypes.NumberFlagDecimal));
            // The AlarmValue dropdown takes its list from GetDropdownValues and is gated by the
            // same online && EventInhibit == 0 test as the other alarm settings. For example,
            // offline gives false without reading the view model.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Dropdown, nameof(BiPointCheckoutViewModel.AlarmValue), GetDropdownValues(Presentation.Enums.AdvancedPropertyDropdownType.AlarmValue), Presentation.Enums.AdvancedPropertyDropdownType.AlarmValue, _isControllerOnline && _pointViewModel.EventInhibit == 0));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.StatusFlags, nameof(AoPointCheckoutViewModel.StatusFlags), false, InputTypes.NumberFlagDecimal));
            // TimeDelay uses ClassNumber input, without the decimal flag that the other rows pass.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.NumberEdit, nameof(AoPointCheckoutViewModel.TimeDelay), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.ClassNumber));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.EventEnable, nameof(AoPointCheckoutViewModel.EventEnable), _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.NotificationClass), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Dropdown, nameof(AoPointCheckoutViewModel.NotifyType), GetDropdownValues(Presentation.Enums.AdvancedPropertyDropdownType.NotifyType), Presentation.Enums.AdvancedPropertyDropdownType.NotifyType, _isControllerOnline && _pointViewModel.EventInhibit == 0));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Text, nameof(AoPointCheckoutViewModel.EventTimeStamps), false, InputTypes.NumberFlagDecimal));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.Checkboxes, nameof(AoPointCheckoutViewModel.AckedTransitions), false, InputTypes.NumberFlagDecimal));
            // CB_TYPE3 rows use the two-argument GenerateProperty overload, so this method sets
            // only their type and property name.
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.CB_TYPE3, nameof(BiPointCheckoutViewModel.ElapsedTimeEE)));
            advancedProperties.Add(GenerateProperty(Presentation.Enums.AdvancedPropertyType.CB_TYPE3, nameof(BiPointCheckoutViewModel.ChangeOfStateCountEE)));

            // The finished list goes back to the caller; the factory keeps no reference to it.
            return advancedProperties;
        }
    }
}
