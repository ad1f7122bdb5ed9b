/*
 * Describes an advanced property row shown as a dropdown, adding its dropdown kind and choice list
 * to the base template.
 */
using System.Collections.Generic;

using Android.Text;

using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class AdvancedPropertyDropdownTemplate : AdvancedPropertyTemplate
    {
        public AdvancedPropertyDropdownType DropdownType { get; set; }

        public List<string> DropdownValues { get; set; }

        /// <summary>
        /// The base keyboard type is always TextFlagCapWords here, and dropdownValues stays null
        /// unless the caller passes a list.
        /// </summary>
        public AdvancedPropertyDropdownTemplate(AdvancedPropertyType type, DbPointType pointType, string title, string propertyName, 
            bool isEditable, AdvancedPropertyDropdownType dropdownType, List<string> dropdownValues = null)
            : base(type, pointType, title, propertyName, isEditable, InputTypes.TextFlagCapWords)
        {
            DropdownType = dropdownType;
            DropdownValues = dropdownValues;
        }
    }
}
