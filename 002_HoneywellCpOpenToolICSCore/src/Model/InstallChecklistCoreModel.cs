using System;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    /// <summary>
    /// Install checklist Core Model
    /// </summary>
    public class InstallChecklistCoreModel : BaseCoreModel
    {
        #region OverRides

        /// <summary>
        /// Don't set value to Id because we are taking this value as ControllerId from installChecklist core model
        /// </summary>
        public override int Id
        {
            // Id and Guid throw on both get and set, so generic code that reads or writes
            // BaseCoreModel.Id or Guid fails for this model. ControllerId identifies the row
            // instead.
            get
            {
                throw new NotImplementedException("Id property does not appliable for this model");
            }

            set
            {
                throw new NotImplementedException("Id property does not appliable for this model");
            }
        }

        /// <summary>
        /// Same rule as Id: any serializer or mapper that touches Guid through the base type will
        /// throw NotImplementedException.
        /// </summary>
        public override string Guid
        {
            get
            {
                throw new NotImplementedException("Guid property does not appliable for this model");
            }
            set
            {
                throw new NotImplementedException("Guid property does not appliable for this model");
            }
        }
        #endregion

        /// <summary>
        /// Install checklist Core Model Controller Id
        /// </summary>
        public int ControllerId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is controller installed.
        /// </summary>
        /// <value>
        ///  True or False.
        /// </value>
        public bool IsControllerInstalled { get; set; }

        /// <summary>
        /// Gets or sets the controller installation comment.
        /// </summary>
        /// <value>
        /// The controller installation comment.
        /// </value>
        public String ControllerInstallationComment { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is power line installed.
        /// </summary>
        /// <value>
        /// True or False.
        /// </value>
        public bool IsPowerLineInstalled { get; set; }

        /// <summary>
        /// Gets or sets the power line installation comment.
        /// </summary>
        /// <value>
        /// The power line installation comment.
        /// </value>
        public String PowerLineInstallationComment { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is network installed.
        /// </summary>
        /// <value>
        /// True or False.
        /// </value>
        public bool IsNetworkInstalled { get; set; }

        /// <summary>
        /// Gets or sets the network installation comment.
        /// </summary>
        /// <value>
        /// The network installation comment.
        /// </value>
        public String NetworkInstallationComment { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether is point wired.
        /// </summary>
        /// <value>
        /// True or False.
        /// </value>
        public bool IsPointWired { get; set; }

        /// <summary>
        /// Gets or sets the point wiring comment.
        /// </summary>
        /// <value>
        /// The point wiring comment.
        /// </value>
        public String PointWiringComment { get; set; }

        /// <summary>
        /// Install checklist Core Model Project Id
        /// </summary>
        public int ProjectId { get; set; }
    }
}
