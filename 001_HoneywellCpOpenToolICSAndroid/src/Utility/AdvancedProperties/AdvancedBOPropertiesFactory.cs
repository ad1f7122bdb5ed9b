/*
 * Builds the ordered list of property templates for a BO point. It starts from the base header
 * list, adds trend or priority-array rows depending on the checkout type, then appends a General
 * and an Alarming section. Each label comes from the localized key "AP" plus the member name, so
 * "MinOnTime" looks up "APMinOnTime". SetCheckoutType must be called before
 * GeneratePropertiesList, because the checkout-type branches read the field it sets.
 */
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
	public class AdvancedBOPropertiesFactory : AdvancedPropertiesFactoryBase
	{
		#region Properties

		/// <summary>
		/// Only its EventInhibit value is read. Together with the online flag, it decides whether
		/// the alarming fields can be edited.
		/// </summary>
		private BoPointCheckoutViewModel _pointViewModel { get; set; }

		#endregion

		#region Constructor

		/// <summary>
		/// The online flag and point type go to the base, which stamps the point type onto every
		/// template. The checkout type is not set here.
		/// </summary>
		public AdvancedBOPropertiesFactory(BoPointCheckoutViewModel pointViewModel, bool isControllerOnline, DbPointType pointType) : base(isControllerOnline, pointType)
		{
			_pointViewModel = pointViewModel;
		}

		#endregion

		#region Public methods

		/// <summary>
		///     Generates Properties list.
		/// </summary>
		/// <returns></returns>
		public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
		{
			// Prepare base templates
			var templates = PrepareTemplateList();

			// For trend checkout, the PresentValue row sits between two separators, directly after
			// the header row that PrepareTemplateList adds for any checkout other than
			// priority-array.
			if(_chekoutType == CheckoutType.Trend)
            {
				templates.Add(GenerateSeparator());
				templates.Add(GenerateProperty(AdvancedPropertyType.PresentValue, "PresentValue"));
				templates.Add(GenerateSeparator());
			}

			// General section
			templates.Add(GenerateSection(LocalizationManager.GetLocalizedString("APGeneralTitle")));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "InstanceId"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "ObjectId"));
			// Priority-array checkout has no header row, and PriorityArray then appears twice:
			// this row, editable while online, and the plain text row further down.
			if(_chekoutType == CheckoutType.PriorityArray)
			{
				templates.Add(GenerateProperty(AdvancedPropertyType.PriorityArray, "PriorityArray", _isControllerOnline));
			}
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "Description"));
			// OutOfService gets the base's shared static true/false list, not a copy.
			templates.Add(GenerateProperty(AdvancedPropertyType.Dropdown, "OutOfService", GetDropdownValues(AdvancedPropertyDropdownType.OutOfService), AdvancedPropertyDropdownType.OutOfService, _isControllerOnline));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "StateText"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "ControllerName"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "PlantName"));
			// Passing null instead of calling GetDropdownValues leaves this template's value list
			// null; only its ResetValue dropdown type is set.
			templates.Add(GenerateProperty(AdvancedPropertyType.Dropdown, "RelinquishDefault", null, AdvancedPropertyDropdownType.ResetValue, _isControllerOnline));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "InActiveText"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "ActiveText"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Dropdown, "SafetyPosition", null, AdvancedPropertyDropdownType.SafePosition, _isControllerOnline));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "PriorityArray"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "Reliability"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Number, "MinOnTime"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Number, "MinOffTime"));

			// Alarming section
			templates.Add(GenerateSection(LocalizationManager.GetLocalizedString("APAlarmingTitle")));
			templates.Add(GenerateProperty(AdvancedPropertyType.EventInhibitSwitch, "EventInhibit"));
			templates.Add(GenerateProperty(AdvancedPropertyType.EventList, "TransitionEvents"));
			templates.Add(GenerateProperty(AdvancedPropertyType.EventFlags, "StatusFlags"));
			// TimeDelay, EventEnable and NotifyType are editable only when the controller is
			// online and EventInhibit is 0, so any nonzero inhibit value locks them. TimeDelay
			// also requests a numeric keyboard.
			templates.Add(GenerateProperty(AdvancedPropertyType.Number, "TimeDelay", _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.ClassNumber));
			templates.Add(GenerateProperty(AdvancedPropertyType.Switch, "EventEnable", _isControllerOnline && _pointViewModel.EventInhibit == 0));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "NotificationClass"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Dropdown, "NotifyType", GetDropdownValues(AdvancedPropertyDropdownType.NotifyType), AdvancedPropertyDropdownType.NotifyType, _isControllerOnline && _pointViewModel.EventInhibit == 0));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "EventTimeStamps"));
			templates.Add(GenerateProperty(AdvancedPropertyType.EventList, "AckedTransitions"));

			return templates;
		}

		#endregion
	}
}
