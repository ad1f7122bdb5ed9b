/*
 * Builds the advanced-property templates for an EventEnrollmentViewModel point.
 * GeneratePropertiesList obtains the starting list from the base PrepareTemplateList and appends
 * ten Edit rows followed by one CheckBox row for TransitionEvents, all through the base
 * GenerateProperty helper. The row set matches the change-of-state-count factory.
 */
using System.Collections.Generic;
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
    public class AdvancedEventEnrollmentPropertiesFactory : AdvancedPropertiesFactoryBase
    {
        private EventEnrollmentViewModel _pointViewModel;
        public AdvancedEventEnrollmentPropertiesFactory(EventEnrollmentViewModel pointViewModel, bool isControllerOnline, DbPointType pointType) : base(isControllerOnline, pointType)
        {
            _pointViewModel = pointViewModel;
        }

        /// <summary>
        /// Appends after the entries PrepareTemplateList supplies; the order of the Add calls below
        /// is the order of the rows in the returned list.
        /// </summary>
        public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
        {
            var templateList = PrepareTemplateList();
            // All rows share the false flag and TextFlagCapSentences; only the control type and
            // name change.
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
            // The single CheckBox row closes the list and receives the same input type argument as
            // the edit rows.
            templateList.Add(GenerateProperty(AdvancedPropertyType.CheckBox, "TransitionEvents", false, InputTypes.TextFlagCapSentences));

            return templateList;
        }
    }
}
