/*
 * Adds no rows or members of its own; it only forwards the online flag and point type, so all
 * behaviour is inherited from AdvancedPropertiesFactoryBase.
 */
using Android.Text;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility.AdvancedProperties
{
    public class AdvancedDefaultPropertiesFactory : AdvancedPropertiesFactoryBase
    {
        public AdvancedDefaultPropertiesFactory(bool isControllerOnline, DbPointType pointType) : base(isControllerOnline, pointType)
        {
        }
    }
}
