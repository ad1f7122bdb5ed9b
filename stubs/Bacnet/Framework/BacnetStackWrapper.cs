// Stands in for the BACnet communication framework's platform part of the stack; the simulated
// network needs nothing from the platform.
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;

namespace Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Core.Android
{
    public class BacnetStackWrapper : IBacnetStackWrapper
    {
    }
}
