using System;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Reads controller properties from a controller; results arrive through ControllerPropertiesReceived.
    /// </summary>
    public interface IControllerPropertiesBacnetHandler
    {
        event EventHandler<EventArgs<ControllerEntityModel>> ControllerPropertiesReceived;
        void ReadControllerPropertiesFromController(ControllerEntityModel controllerEntityModel);
    }
}
