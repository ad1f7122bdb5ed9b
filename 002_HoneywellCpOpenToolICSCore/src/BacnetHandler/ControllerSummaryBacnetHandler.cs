namespace Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler
{
    using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
    using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
    using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

    /// <summary>
    /// Controller summary bacnet handler
    /// </summary>
    public class ControllerSummaryBacnetHandler : IControllerSummaryBacnetHandler
    {
        private readonly IAsynchronousBacnetRequestSender _asynchronousBacnetRequester;

        private readonly IBacnetCommunicationInitializer _bacnetCommunicationInitializer;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ControllerSummaryBacnetHandler"/> class.
        /// </summary>
        /// <param name="asynchronousBacnetRequester">The asynchronous Bacnet requester.</param>
        /// <param name="bacnetCommunicationInitializer">The bacnet communication initializer.</param>
        public ControllerSummaryBacnetHandler(IAsynchronousBacnetRequestSender asynchronousBacnetRequester, IBacnetCommunicationInitializer bacnetCommunicationInitializer)
        {
            this._asynchronousBacnetRequester = asynchronousBacnetRequester;
            this._bacnetCommunicationInitializer = bacnetCommunicationInitializer;
        }

        /// <summary>
        /// Sets the Read property multiple flag.
        /// This is required for reducing the unwanted individual requests.
        /// </summary>
        /// <param name="controllerTypeId">The controller type id.</param>
        /// <param name="instanceId">The instance id for which the read property flag needs to be set.</param>
        public void SetReadPropertyMultipleFlag(int controllerTypeId, int instanceId)
        {
            // The controller type id is cast straight to the enum, so an id that is not in the
            // supported list falls through to reading the type from the controller.
            if(ControllerTypeMapperHelper.GetRpmSupportedControllerTypeMapper().Contains((Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums.DbControllerType)controllerTypeId))
            {
                // This will avoid one read.
                this._asynchronousBacnetRequester.SetRpmFlagToTrueForKnownController((uint)instanceId);
                return;
            }

            // This will read controller type.
            this._asynchronousBacnetRequester.SetRpmFlagByReadingFromController((uint)instanceId);
        }

        /// <summary>
        /// Clears the discovered controllers cache.
        /// </summary>
        public void ClearDiscoveredControllersCache()
        {
            // Clearing the discovered-controllers cache is done by resetting communication in the
            // sender, so pending state held there is dropped as well.
            this._asynchronousBacnetRequester.ResetCommunication();
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        public void Disconnect()
        {
            // The link is closed before the device cache is cleared, so no late response can
            // refill the cache after it is emptied.
            this._bacnetCommunicationInitializer.CloseCommunication();
            this._bacnetCommunicationInitializer.ClearDevicesCache();
        }

        /// <summary>
        /// Connects the with the given IP address, SubnetMask and Port.
        /// </summary>
        /// <param name="ipaddress">The ipaddress.</param>
        /// <param name="subnetMask">The subnet mask.</param>
        /// <param name="bacnetPortNumber">The bacnet port number.</param>
        /// <returns>bool value indicating whether communication is established.</returns>
        public bool Connect(uint ipaddress, uint subnetMask, ushort bacnetPortNumber)
        {
            // Address and mask are given as packed unsigned integers; the return value is the only
            // sign of whether the link came up.
            return this._bacnetCommunicationInitializer.InitializeCommunication(ipaddress, subnetMask, bacnetPortNumber);
        }
    }
}
