using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    /// <summary>
    ///     This a base model coantains properties common for any type of controller supported in ICS
    /// </summary>
    public abstract class BaseControllerPropertiesCoreModel
    {
        #region Methods

        /// <summary>
        /// Every text property except UniqueId starts empty instead of null.
        /// </summary>
        protected BaseControllerPropertiesCoreModel()
        {
            this.ControllerName = string.Empty;
            this.FirmwareVersion = string.Empty;
            this.SystemStatus = string.Empty;
            this.ModelName = string.Empty;
            this.ApplicationSoftwareVersion = string.Empty;
        }

        #endregion

        #region Properties

        /// <summary>
        /// ControllerId and InstanceId carry no PropertyDetails attribute.
        /// </summary>
        public int ControllerId { get; set; }

        public int InstanceId { get; set; }

        [PropertyDetails(Source.Database, IsEditable.Editable, 77)]
        public string ControllerName { get; set; }

        /// <summary>
        /// Taken from the parameter database, and left null by the constructor.
        /// </summary>
        [PropertyDetails(Source.ParameterDB, IsEditable.Editable, 372)]
        public string UniqueId { get; set; }

        /// <summary>
        /// Firmware Version of the controller.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.Editable, 44)]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Read from the controller with property id 112.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.Editable, 112)]
        public string SystemStatus { get; set; }

        /// <summary>
        /// Model Name of the controller.
        /// </summary>
        [PropertyDetails(Source.Database, IsEditable.Editable, 70)]
        public string ModelName { get; set; }

        /// <summary>
        /// Application software version of the controller.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.Editable, 12)]
        public string ApplicationSoftwareVersion { get; set; }

        #endregion
    }
}
