/*
 * Adds a MAC address, taken from the controller and editable, to the controller properties shared
 * by all controller models.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    /// <summary>
    /// This class holds properties specific to plant controllers.
    /// </summary>
    public class PlantControllerPropertiesCoreModel : BaseControllerPropertiesCoreModel
    {
        #region Methods

        /// <summary>
        /// The base constructor runs first and blanks its shared strings. This one blanks
        /// MacAddress, so it starts empty instead of null.
        /// </summary>
        public PlantControllerPropertiesCoreModel()
        {
            this.MacAddress = string.Empty;
        }

        #endregion

        #region Properties

        [PropertyDetails(Source.Controller, IsEditable.Editable, 557)]
        public string MacAddress { get; set; }

        #endregion
    }
}
