/*
 * Defines the project hierarchy tables and the data point table. Each table inherits an
 * auto-increment Id, Guid and ProjectId from BaseEntity, except that Project drops ProjectId. Rows
 * refer to each other through plain int ids, such as a point to its controller and plant, or a
 * controller to its channel and subnet. No foreign keys are declared, and the nullable ids may be
 * left empty.
 */
using Honeywell.CPOpen.Tool.ICS.DAL.AttributeWrapper;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using SQLite;

namespace Honeywell.CpOpen.Tool.ICS.DAL.Models
{
    [TrackedAs(EntityType.Project)]
    public class Project : BaseEntity
    {
        /// <summary>
        /// Without this column, ChangeTracker finds no ProjectId and uses the entity's own Id
        /// instead, so a project with Id 7 gets change rows with ProjectId 7.
        /// </summary>
        [Ignore]
        public override int ProjectId { get; set; }

        public string ProjectName { get; set; }

        public string ProjectDescription { get; set; }

        public int IsSynced { get; set; }

        public string LastSyncedDateTime { get; set; }
    }

    [TrackedAs(EntityType.Subnet)]
    public class Subnet : BaseEntity
    {
        public string SubnetName { get; set; }
    }

    [TrackedAs(EntityType.Channel)]
    public class Channel : BaseEntity
    {
        public string ChannelName { get; set; }

        public int ChannelNumber { get; set; }

        public int ControllerId { get; set; }
    }

    [TrackedAs(EntityType.Controller)]
    public class Controller : BaseEntity
    {
        public string ControllerName { get; set; }

        public string ControllerDescription { get; set; }

        public int ControllerTypeId { get; set; }

        public int InstanceNumber { get; set; }

        /// <summary>
        /// Nullable, like SubnetId, so a controller can be stored without a channel.
        /// </summary>
        public int? ChannelId { get; set; }

        /// <summary>
        /// -1 for a plant controller, otherwise the Id of its plant controller.
        /// </summary>
        public int PlantControllerId { get; set; }

        public int? SubnetId { get; set; }

        public string IpAddress { get; set; }

        public string UniqueId { get; set; }

        public int PointCheckoutPercentage { get; set; }

        public int WiringCheckoutPercentage { get; set; }

        public int FunctionalCheckoutPercentage { get; set; }

        public string LastBinaryGenerated { get; set; }

        public string LastBinaryGeneratedSize { get; set; }

        public int InstallationStatus { get; set; }

        public int MappedDeviceInstance { get; set; }
    }

    [TrackedAs(EntityType.Plant)]
    public class Plant : BaseEntity
    {
        public string PlantName { get; set; }

        public int ControllerId { get; set; }

        public int FunctionalCheckoutPercentage { get; set; }
    }

    [TrackedAs(EntityType.BacnetDatapoint)]
    public class DataPoint : BaseEntity
    {
        /// <summary>
        /// FilterTextQuery matches this column ignoring case, so the filter "ahu" finds a point
        /// named "AHU-1 Supply".
        /// </summary>
        public string DataPointName { get; set; }

        public string PointDescription { get; set; }

        public string EngineeringUnit { get; set; }

        public string DeviceType { get; set; }

        public string Characteristics { get; set; }

        public string StateText { get; set; }

        public int ControllerId { get; set; }

        public int PlantId { get; set; }

        public int InstanceId { get; set; }

        public int PointTypeId { get; set; }

        public int PointStatusId { get; set; }

        public int WiringStatusId { get; set; }

        /// <summary>
        /// 1 when the point is shown, 0 when hidden.
        /// </summary>
        public int IsVisible { get; set; }
    }
}
