using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using System.Collections.Generic;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
	/// <summary>
	/// Shared helpers for the point-type factories. Call SetCheckoutType before
	/// GeneratePropertiesList; until then the checkout type keeps the enum's default value.
	/// </summary>
	public class AdvancedPropertiesFactoryBase
	{
		#region Fields

		/// <summary>
		/// Each member name is prefixed with this to form its localization key, so "OutOfService"
		/// is looked up as "APOutOfService".
		/// </summary>
		private const string PROPERTY_NAME_PREFIX = "AP";
		/// <summary>
		/// These lists are filled once per process from the localized strings at first use, so a
		/// later language change is not reflected. The same instances are handed to every dropdown,
		/// so changing one changes them all.
		/// </summary>
		private static readonly List<string> _outOfServiceValues;
		private static readonly List<string> _alarmValues;
		private static readonly List<string> _notifyValues;
		protected bool _isControllerOnline;
		protected DbPointType _pointType;
		/// <summary>
		/// Set only through SetCheckoutType and not in the constructor.
		/// </summary>
		protected CheckoutType _chekoutType;

		#endregion

		#region Constructor

		/// <summary>
		/// Item order here is the order the dropdown shows, so a stored index depends on it: for
		/// example index 0 of the out-of-service list is the localized "true".
		/// </summary>
		static AdvancedPropertiesFactoryBase()
		{
			_outOfServiceValues = new List<string>
			{
				LocalizationManager.GetLocalizedString("APTrue"),
				LocalizationManager.GetLocalizedString("APFalse")
			};

			_alarmValues = new List<string>
			{
				LocalizationManager.GetLocalizedString("APInactive"),
				LocalizationManager.GetLocalizedString("APActive")
			};

			_notifyValues = new List<string>
			{
				LocalizationManager.GetLocalizedString("APAlarm"),
				LocalizationManager.GetLocalizedString("APEvent")
			};
		}

		/// <summary>
		/// Online state and point type are fixed for the factory's lifetime; a change in connection
		/// needs a new factory to update which rows can be edited.
		/// </summary>
		protected AdvancedPropertiesFactoryBase(bool isControllerOnline, DbPointType pointType)
		{
			_isControllerOnline = isControllerOnline;
			_pointType = pointType;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// Prepare base template list for all point types.
		/// </summary>
		/// <returns></returns>
		protected List<AdvancedPropertyTemplate> PrepareTemplateList()
		{
			List<AdvancedPropertyTemplate> templates = new List<AdvancedPropertyTemplate>();

			// The header row is left out in priority array checkout, so that list starts with
			// whatever the subclass adds next.
			if (_chekoutType != CheckoutType.PriorityArray)
			{
				// Base property name
				templates.Add(new AdvancedPropertyTemplate(AdvancedPropertyType.Header, _pointType, null, null, false, InputTypes.TextFlagCapWords));
			}

			return templates;
		}

		/// <summary>
		/// Generates property template.
		/// </summary>
		/// <param name="type">Property type.</param>
		/// <param name="propertyName">Point member name.</param>
		/// <param name="isEditable">Determines if property is editable.</param>
		/// <returns></returns>
		protected AdvancedPropertyTemplate GenerateProperty(AdvancedPropertyType type, string propertyName, bool isEditable = false, InputTypes keyboardType = InputTypes.TextFlagCapWords)
		{
			return new AdvancedPropertyTemplate(type, _pointType, GetTranslatedPropertyName(propertyName), propertyName, isEditable, keyboardType);
		}

		/// <summary>
		/// Generate Property dropdown template.
		/// </summary>
		/// <param name="type">Property type.</param>
		/// <param name="propertyName">Point member name.</param>
		/// <param name="dropdownValues">Dropdown values list.</param>
		/// <param name="dropdownType">Dropdown type.</param>
		/// <param name="isEditable">Determines if property is editable.</param>
		/// <returns></returns>
		protected AdvancedPropertyDropdownTemplate GenerateProperty(AdvancedPropertyType type, string propertyName, List<string> dropdownValues, AdvancedPropertyDropdownType dropdownType, bool isEditable = false)
		{
			return new AdvancedPropertyDropdownTemplate(type, _pointType, GetTranslatedPropertyName(propertyName), propertyName, isEditable, dropdownType, dropdownValues);
		}

		/// <summary>
		/// Generates section separator.
		/// </summary>
		/// <param name="name">Section name.</param>
		/// <returns></returns>
		protected AdvancedPropertyTemplate GenerateSection(string name)
		{
			// The section name is shown as given, so callers pass text that is already localized.
			return new AdvancedPropertyTemplate(AdvancedPropertyType.Section, _pointType, name, null, false, InputTypes.TextFlagCapWords);
		}

		/// <summary>
		/// Generate common separator.
		/// </summary>
		/// <returns></returns>
		protected AdvancedPropertyTemplate GenerateSeparator()
		{
			// A separator has an empty label and no member, so it binds to nothing.
			return new AdvancedPropertyTemplate(AdvancedPropertyType.Separator, _pointType, string.Empty, null, false, InputTypes.TextFlagCapWords);
		}

		/// <summary>
		/// Generates Properties list.
		/// </summary>
		/// <returns></returns>
		public virtual List<AdvancedPropertyTemplate> GeneratePropertiesList()
		{
			// Only base implementation at current version.
			return new List<AdvancedPropertyTemplate>();
		}

		/// <summary>
		/// Helper method for setting corresponding point viewmodel checkout type.
		/// </summary>
		/// <param name="type"></param>
		public void SetCheckoutType(CheckoutType type)
		{
			_chekoutType = type;
		}

		/// <summary>
		/// Gets dropdown values.
		/// </summary>
		/// <param name="type">Dropdown property type.</param>
		/// <returns></returns>
		protected List<string> GetDropdownValues(AdvancedPropertyDropdownType type)
		{
			// Any dropdown type without a shared list, such as ResetValue or SafePosition, gets a
			// new empty list here rather than null.
			List<string> values;

			switch (type)
			{
				case AdvancedPropertyDropdownType.AlarmValue:
					values = _alarmValues;
					break;
				case AdvancedPropertyDropdownType.NotifyType:
					values = _notifyValues;
					break;
				case AdvancedPropertyDropdownType.OutOfService:
					values = _outOfServiceValues;
					break;
				default:
					values = new List<string>();
					break;
			}

			return values;
		}

		/// <summary>
		/// Gets translated propertyName by key.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		protected string GetTranslatedPropertyName(string propertyName)
		{
			// Every property name goes through the "AP" prefix, so adding a row needs a matching
			// "AP"+name localization key.
			return LocalizationManager.GetLocalizedString($"{PROPERTY_NAME_PREFIX}{propertyName}");
		}

		#endregion
	}
}
