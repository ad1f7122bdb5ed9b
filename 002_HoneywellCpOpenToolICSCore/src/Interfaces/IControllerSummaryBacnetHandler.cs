namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Opens and closes BACnet communication and manages the discovered controllers cache.
    /// </summary>
    public interface IControllerSummaryBacnetHandler
    {
        void SetReadPropertyMultipleFlag(int controllerTypeId, int instanceId);
        void ClearDiscoveredControllersCache();
        void Disconnect();
        bool Connect(uint ipaddress, uint subnetMask, ushort bacnetPortNumber);
    }
}
