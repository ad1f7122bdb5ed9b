using System;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    /// <summary>
    /// Data cleaned to be common across all devices, points, property and property value
    /// </summary>
    public class ControllerEntityCommon
    {
        #region Constructor

        /// <summary>
        /// Every new instance starts as a device object; ObjectType has a private setter, so
        /// outside code can never change it.
        /// </summary>
        public ControllerEntityCommon()
        {
            ObjectType = BacnetObjectType.Device;
        }
        #endregion

        public int ControllerId { get; set; }
        public int ControllerInstanceNumber { get; set; }

        /// <summary>
        /// Type The present value may take.
        /// For Controller its value always 8.
        /// </summary>
        public BacnetObjectType ObjectType { get; private set; }

        public ControllerEntityCommon Copy()
        {
            // MemberwiseClone is enough because every field is a value type; a reference field
            // added later would end up shared between copies.
            return (ControllerEntityCommon)MemberwiseClone();
        }
    }
}
