namespace Honeywell.CPOpen.Tool.ICS.Core.Common
{
    /// <summary>
    /// Splits a BACnet object identifier: the object type in the upper 10 bits, the instance
    /// number in the lower 22 bits.
    /// </summary>
    public static class BacnetObjectHelper
    {
        private const int InstanceBits = 22;
        private const uint InstanceMask = (1u << InstanceBits) - 1;

        public static uint GetInstanceId(uint objectId)
        {
            return objectId & InstanceMask;
        }
    }
}
