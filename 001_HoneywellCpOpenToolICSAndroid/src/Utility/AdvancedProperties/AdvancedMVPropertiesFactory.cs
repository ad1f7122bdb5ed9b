/*
 * Builds the ordered property templates for an MV point with the shared header, trend and
 * two-section layout. Its General section is shorter, with no active or inactive texts and no
 * minimum on or off times, and its priority-array row uses the member name Mode. Labels are
 * localized under "AP" plus the member name, so "Mode" looks up "APMode". SetCheckoutType must run
 * before GeneratePropertiesList.
 */
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
	public class AdvancedMVPropertiesFactory : AdvancedPropertiesFactoryBase
	{
		#region Properties

		/// <summary>
		/// Only EventInhibit is read from it, to gate editing of the alarming fields.
		/// </summary>
		private MvPointCheckoutViewModel _pointViewModel { get; set; }
		#endregion

		#region Constructor

		/// <summary>
		/// The online flag and point type go to the base; the checkout type stays unset until
		/// SetCheckoutType is called.
		/// </summary>
		public AdvancedMVPropertiesFactory(MvPointCheckoutViewModel pointViewModel, bool isControllerOnline, DbPointType pointType) : base(isControllerOnline, pointType)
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
			// Priority-array checkout has no header row and adds this row, editable while online,
			// under the member name Mode. The text PriorityArray row below still appears.
			if (_chekoutType == CheckoutType.PriorityArray)
			{
				templates.Add(GenerateProperty(AdvancedPropertyType.PriorityArray, "Mode", _isControllerOnline));
			}
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "Description"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Dropdown, "OutOfService", GetDropdownValues(AdvancedPropertyDropdownType.OutOfService), AdvancedPropertyDropdownType.OutOfService, _isControllerOnline));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "StateText"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "ControllerName"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "PlantName"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Dropdown, "RelinquishDefault", null, AdvancedPropertyDropdownType.ResetValue, _isControllerOnline));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "PriorityArray"));
			templates.Add(GenerateProperty(AdvancedPropertyType.Text, "Reliability"));

			// Alarming section
			templates.Add(GenerateSection(LocalizationManager.GetLocalizedString("APAlarmingTitle")));
			templates.Add(GenerateProperty(AdvancedPropertyType.EventInhibitSwitch, "EventInhibit"));
			templates.Add(GenerateProperty(AdvancedPropertyType.EventList, "TransitionEvents"));
			// AlarmValues and FaultValues pass false explicitly, so they stay read-only even while
			// online. The numeric keyboard is still set for them.
			templates.Add(GenerateProperty(AdvancedPropertyType.Number, "AlarmValues", false, InputTypes.ClassNumber));
			templates.Add(GenerateProperty(AdvancedPropertyType.Number, "FaultValues", false, InputTypes.ClassNumber));
			templates.Add(GenerateProperty(AdvancedPropertyType.EventFlags, "StatusFlags"));
			// TimeDelay, EventEnable and NotifyType are editable only when online with
			// EventInhibit equal to 0.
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
