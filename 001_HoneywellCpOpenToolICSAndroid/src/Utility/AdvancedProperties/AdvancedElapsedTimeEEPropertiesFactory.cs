/*
 * Builds the advanced-property templates for an ElapsedTimeEEViewModel point; the class has no
 * access modifier, so it is internal to this assembly. GeneratePropertiesList starts from the base
 * PrepareTemplateList and appends thirteen rows through GenerateProperty: twelve Edit rows and a
 * final CheckBox row for TransitionEvents. Compared with the change-of-state-count and
 * event-enrollment factories it adds Reference and Deadband rows between LowLimit and TimeDelay.
 */
using System.Collections.Generic;
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
    class AdvancedElapsedTimeEEPropertiesFactory : AdvancedPropertiesFactoryBase
    {
        private ElapsedTimeEEViewModel _pointViewModel;
        public AdvancedElapsedTimeEEPropertiesFactory(ElapsedTimeEEViewModel pointViewModel, bool isControllerOnline, DbPointType pointType) : base(isControllerOnline, pointType)
        {
            _pointViewModel = pointViewModel;
        }

        /// <summary>
        /// The new rows follow any entries PrepareTemplateList already placed in the list, in the
        /// order of the Add calls.
        /// </summary>
        public override List<AdvancedPropertyTemplate> GeneratePropertiesList()
        {
            var templateList = PrepareTemplateList();
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "Name", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "Description", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "ObjectId", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "HighLimit", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "LowLimit", false, InputTypes.TextFlagCapSentences));
            // Reference and Deadband are the two rows this factory adds beyond the other event
            // enrollment factories, and they sit between the limits and the delays.
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "Reference", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "Deadband", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "TimeDelay", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "ToNormalTimeDelay", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "EventType", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "NotifyType", false, InputTypes.TextFlagCapSentences));
            templateList.Add(GenerateProperty(AdvancedPropertyType.Edit, "NotificationClass", false, InputTypes.TextFlagCapSentences));
            // The last row is the only checkbox; it still gets the text input type that
            // GenerateProperty expects for every row.
            templateList.Add(GenerateProperty(AdvancedPropertyType.CheckBox, "TransitionEvents", false, InputTypes.TextFlagCapSentences));

            return templateList;
        }
    }
}
