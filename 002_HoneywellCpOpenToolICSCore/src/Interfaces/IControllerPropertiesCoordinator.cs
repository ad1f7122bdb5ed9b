/*
 * Declares reading a controller's online properties, with the result delivered by an event.
 */
using System;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Reads the online properties of a controller.
    /// </summary>
    public interface IControllerPropertiesCoordinator
    {
        event EventHandler<EventArgs<ControllerEntityModel>> controllerPropertiesRecieved;
        /// <summary>
        /// Returns nothing; the properties read arrive through controllerPropertiesRecieved.
        /// </summary>
        void ReadControllerOnlineProperties(BaseControllerPropertiesCoreModel controllerPropertiesCoreModel);
    }
}
