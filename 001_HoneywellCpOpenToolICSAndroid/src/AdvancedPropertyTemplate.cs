/*
 * Holds the settings for one advanced property row: its type, point type, title, bound property
 * name, whether it can be edited and its keyboard input type.
 */
using Android.Text;

using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class AdvancedPropertyTemplate
    {
        public string Title { get; set; }
        public AdvancedPropertyType Type { get; set; }
        public DbPointType PointType { get; set; }
        public string PropertyName { get; set; }
        public bool IsEditable { get; set; }
        public InputTypes KeyboardType { get; set; }

        /// <summary>
        /// Only type, point type and title are required. By default there is no property name, the
        /// row is read-only and the keyboard capitalises words.
        /// </summary>
        public AdvancedPropertyTemplate(AdvancedPropertyType type, DbPointType pointType, string title, 
            string propertyName = null, bool isEditable = false, InputTypes keyboardType = InputTypes.TextFlagCapWords)
        {
            //property type
            Type = type;
            PointType = pointType;
            Title = title;
            PropertyName = propertyName;
            IsEditable = isEditable;
            KeyboardType = keyboardType;
        }
    }
}
