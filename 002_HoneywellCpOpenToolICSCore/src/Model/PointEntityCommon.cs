/*
 * Identifies one point by its id, controller, instance and BACnet object type. Copy returns a
 * MemberwiseClone, a shallow copy whose int fields are independent of the source.
 */
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class PointEntityCommon
    {
        public int PointId { get; set; }
        public int ControllerId { get; set; }
        public int ControllerInstanceNumber { get; set; }
        public int PointInstanceId { get; set; }
        public BacnetObjectType PointType { get; set; }
        public PointEntityCommon Copy()
        {
            return (PointEntityCommon)this.MemberwiseClone();
        }
    }
}
