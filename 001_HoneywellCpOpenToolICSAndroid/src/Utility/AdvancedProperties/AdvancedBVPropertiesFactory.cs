/*
 * Builds the ordered property templates for a BV point with the same header, trend, General and
 * Alarming layout as the BO list. It adds a MappedToModbus text row, an editable AlarmValue
 * dropdown and two CB_TYPE3 rows at the end of the Alarming section. Labels resolve through the
 * "AP" prefix, so "AlarmValue" looks up "APAlarmValue". The checkout type must be set through
 * SetCheckoutType before the list is generated, since both branches depend on it.
 */
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
	public class AdvancedBVPropertiesFactory : AdvancedPropertiesFactoryBase
	{
		#region Properties

		/// <summary>
		/// Only its EventInhibit value is read, to decide whether the alarming fields can be
		/// edited.
		/// </summary>
		private BvPointCheckoutViewModel _pointViewModel { get; set; }
		#endregion

		#region Constructor

		/// <summary>
		/// The online flag and point type are passed to the base. The checkout type is left for
		/// SetCheckoutType to set.
		/// </summary>
		public AdvancedBVPropertiesFactory(BvPointCheckoutViewModel pointViewModel, bool isControllerOnline, DbPointType pointType) : base(isControllerOnline, pointType)
		{
			_pointViewModel = pointViewModel;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Generates Properties list.
		/// </summary>
		/// <returns></returns>
		public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
		{
			// Prepare base templates
			var templates = PrepareTemplateList();

			// Trend checkout places PresentValue between two separators, right after the header
			// row from PrepareTemplateList.
			if (_chekoutType == CheckoutType.Trend)
			{
				templates.Add(GenerateSeparator());
				templates.Add(GenerateProperty(AdvancedPropertyType.PresentValue, "PresentValue"));
				templates.Add(GenerateSeparator());
			}

			// General section
			templates.Add(GenerateSection(LocalizationManager.GetLocalizedString("APGeneralTitle")));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "InstanceId"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "ObjectId"));
			// Priority-array checkout drops the header row in PrepareTemplateList and adds this
			// PriorityArray row, editable only while online, in addition to the text PriorityArray
			// row below.
			if (_chekoutType == CheckoutType.PriorityArray)
			{
				templates.Add(GenerateProperty(AdvancedPropertyType.PriorityArray, "PriorityArray", _isControllerOnline));
			}
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "Description"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Dropdown, "OutOfService", GetDropdownValues(AdvancedPropertyDropdownType.OutOfService), AdvancedPropertyDropdownType.OutOfService, _isControllerOnline));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "StateText"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "ControllerName"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "PlantName"));
			// With null values this dropdown has no value list of its own; only its ResetValue
			// type is recorded.
			templates.Add(GenerateProperty(AdvancedPropertyType.Dropdown, "RelinquishDefault", null, AdvancedPropertyDropdownType.ResetValue, _isControllerOnline));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "InActiveText"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "ActiveText"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "MappedToModbus"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "PriorityArray"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "Reliability"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Number, "MinOnTime"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Number, "MinOffTime"));

			// Alarming section
			templates.Add(GenerateSection(LocalizationManager.GetLocalizedString("APAlarmingTitle")));
			templates.Add(GenerateProperty(AdvancedPropertyType.EventInhibitSwitch, "EventInhibit"));
			templates.Add(GenerateProperty(AdvancedPropertyType.EventList, "TransitionEvents"));
			// AlarmValue uses the base's shared inactive/active list. Like TimeDelay, EventEnable
			// and NotifyType below it, it is editable only when the controller is online and
			// EventInhibit is 0.
			templates.Add(GenerateProperty(AdvancedPropertyType.Dropdown, "AlarmValue", GetDropdownValues(AdvancedPropertyDropdownType.AlarmValue), AdvancedPropertyDropdownType.AlarmValue, _isControllerOnline && _pointViewModel.EventInhibit == 0));
			templates.Add(GenerateProperty(AdvancedPropertyType.EventFlags, "StatusFlags"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Number, "TimeDelay", _isControllerOnline && _pointViewModel.EventInhibit == 0, InputTypes.ClassNumber));
			templates.Add(GenerateProperty(AdvancedPropertyType.Switch, "EventEnable", _isControllerOnline && _pointViewModel.EventInhibit == 0));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "NotificationClass"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Dropdown, "NotifyType", GetDropdownValues(AdvancedPropertyDropdownType.NotifyType), AdvancedPropertyDropdownType.NotifyType, _isControllerOnline && _pointViewModel.EventInhibit == 0));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "EventTimeStamps"));
			templates.Add(GenerateProperty(AdvancedPropertyType.EventList, "AckedTransitions"));
			// These two rows close the Alarming section with the CB_TYPE3 template type. They keep
			// the defaults of not editable and the capitalized-words keyboard.
			templates.Add(GenerateProperty(AdvancedPropertyType.CB_TYPE3, "ElapsedTimeEE"));
			templates.Add(GenerateProperty(AdvancedPropertyType.CB_TYPE3, "ChangeOfStateCountEE"));

			return templates;
		}

		#endregion
	}
}
