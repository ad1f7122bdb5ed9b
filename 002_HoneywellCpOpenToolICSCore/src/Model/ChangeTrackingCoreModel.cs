using System;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    /// <summary>
    /// One property change on one entity.
    /// </summary>
    public class ChangeTrackingCoreModel : BaseCoreModel
    {
        #region Methods

        /// <summary>
        /// Both Guid and Id always throw for this model; the change is identified through EntityId,
        /// EntityType and PropertyName.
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

        /// <summary>
        /// Any code that reads Id through BaseCoreModel fails on this type.
        /// </summary>
        public override int Id
        {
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
        /// Id of Th entity as was present in database
        /// </summary>
        public int EntityId { get; set; }

        /// <summary>
        /// Name of the property which was changed.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Insert/Update/Delete
        /// </summary>
        public Operation Operation { get; set; }

        /// <summary>
        /// Type of the entity which was changed
        /// </summary>
        public EntityType EntityType { get; set; }

        /// <summary>
        /// Value of the property after change if the opration was update else value at the time of insert otherwise.
        /// </summary>
        public string PropertyNewValue { get; set; }

        /// <summary>
        /// The project in which the entity change took plactice.
        /// </summary>
        public int ProjectId { get; set; }

        #endregion
    }
}
