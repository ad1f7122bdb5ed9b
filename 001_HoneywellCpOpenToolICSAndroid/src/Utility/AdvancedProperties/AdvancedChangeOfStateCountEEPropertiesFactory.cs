/*
 * Builds the advanced-property templates for a ChangeOfStateCountEEViewModel point.
 * GeneratePropertiesList takes the list from the base PrepareTemplateList and appends eleven rows
 * through the base GenerateProperty helper: ten Edit rows, then a single CheckBox row for
 * TransitionEvents. The constructor stores the view model and hands the online flag and point type
 * to the base class.
 */
using System.Collections.Generic;
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
    public class AdvancedChangeOfStateCountEEPropertiesFactory : AdvancedPropertiesFactoryBase
    {
        private ChangeOfStateCountEEViewModel _pointViewModel;
        public AdvancedChangeOfStateCountEEPropertiesFactory(ChangeOfStateCountEEViewModel pointViewModel, bool isControllerOnline, DbPointType pointType) : base(isControllerOnline, pointType)
        {
            _pointViewModel = pointViewModel;
        }

        /// <summary>
        /// Rows are appended after whatever PrepareTemplateList already holds, in the order of the
        /// Add calls below, and the list is returned to the caller rather than kept in a field.
        /// </summary>
        public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
        {
            var templateList = PrepareTemplateList();
            // Every row passes false and TextFlagCapSentences, so only the control type and the
            // property name differ between rows.
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "Name", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "Description", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "ObjectId", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "HighLimit", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "LowLimit", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "TimeDelay", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "ToNormalTimeDelay", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "EventType", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "NotifyType", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "NotificationClass", false, InputTypes.TextFlagCapSentences));
            // The checkbox row still passes the text input type because GenerateProperty takes one
            // for every row.
            templateList.Add(GenerateProperty(AdvancedPropertyType.CheckBox, "TransitionEvents", false, InputTypes.TextFlagCapSentences));

            return templateList;
        }
    }
}
