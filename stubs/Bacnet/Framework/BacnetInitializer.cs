// Stands in for the BACnet communication framework's start-up step: it registers the framework's
// services, here the simulated network and its downloader, as single shared instances.
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.Application;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.SynchronousApis;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Simulation;
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using TestBacnetStack;

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Init
{
    public class BacnetInitializer : BaseInitializer
    {
        /// <summary>
        /// One network object serves as request sender, communication initializer and device-status
        /// retriever, so closing or clearing the link affects what the sender sees; the downloader
        /// publishes to the registered broker.
        /// </summary>
        public override void Initialize()
        {
            var network = new SimulatedBacnetNetwork();
            var progressEventBroker = new ApplicationDownloadProgressEventBroker();
            var configurationFilesDetailsProvider = new ControllerConfigurationFilesDetailsProvider();

            var container = InversionOfControlWrapper.GetInstance();
            container.RegisterInstance<IAsynchronousBacnetRequestSender>(network);
            container.RegisterInstance<IBacnetCommunicationInitializer>(network);
            container.RegisterInstance<ISynchronousBasicDeviceDetailsRetriever>(network);
            container.RegisterInstance<IApplicationDownloadProgressEventBroker>(progressEventBroker);
            container.RegisterInstance<IControllerConfigurationFilesDetailsProvider>(configurationFilesDetailsProvider);
            container.RegisterInstance<IBacnetApplicationDownloader>(
                new SimulatedApplicationDownloader(network, progressEventBroker, configurationFilesDetailsProvider));
        }
    }
}
