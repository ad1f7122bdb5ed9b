using Honeywell.CPOpen.Tool.ICS.DAL.AttributeWrapper;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using SQLite;

namespace Honeywell.CPOpen.Tool.ICS.DAL.Models
{
    /// <summary>
    /// A local change not yet sent to the server: the new value of one property of one entity.
    /// An entity, its type and the property name identify the row.
    /// </summary>
    public class ChangeTracking : BaseEntity
    {
        private const string KeyIndex = "ChangeTracking_Key";

        [Ignore]
        public override string Guid { get; set; }

        [Indexed(Name = KeyIndex, Order = 1, Unique = true)]
        public int EntityId { get; set; }

        [Indexed(Name = KeyIndex, Order = 2, Unique = true)]
        public EntityType EntityType { get; set; }

        [Indexed(Name = KeyIndex, Order = 3, Unique = true)]
        public string PropertyName { get; set; }

        public Operation Operation { get; set; }

        public string PropertyNewValue { get; set; }
    }

    /// <summary>
    /// Position of a data point or parameter point on the functional checkout screen.
    /// </summary>
    public class DataPointFCPosition : BaseEntity
    {
        [Ignore]
        public override string Guid { get; set; }

        public int ControllerId { get; set; }

        public int PlantId { get; set; }

        public int? DataPointId { get; set; }

        public int? ParameterPointId { get; set; }

        public int PositionType { get; set; }

        public int IsPinned { get; set; }
    }

    /// <summary>
    /// Input points of one output point of a control loop. The input ids are JSON int arrays.
    /// </summary>
    [TrackedAs(EntityType.DataPointGroup)]
    public class DataPointGroup : BaseEntity
    {
        [Ignore]
        public override string Guid { get; set; }

        public string ControlLoopId { get; set; }

        public int OutputDataPointId { get; set; }

        public int PlantId { get; set; }

        public int ControllerId { get; set; }

        public string InputDataPointIds { get; set; }

        public string InputParameterPointIds { get; set; }
    }

    [TrackedAs(EntityType.ParameterPoint_V2)]
    public class ParameterPoint : BaseEntity
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Unit { get; set; }

        public float DefaultValue { get; set; }

        public float MinValue { get; set; }

        public float MaxValue { get; set; }

        public int ControllerId { get; set; }

        public int PlantId { get; set; }

        public int InstanceId { get; set; }
    }

    /// <summary>
    /// Counters shown on a project's overview, one row per project.
    /// </summary>
    public class OverviewData : BaseEntity
    {
        [Ignore]
        public override string Guid { get; set; }

        public int ControllersCount { get; set; }

        public int InstalledControllersCount { get; set; }

        public int DataPointsCount { get; set; }

        public int SOOsCount { get; set; }

        public int PassedPointCheckoutCount { get; set; }

        public int FailedPointCheckoutCount { get; set; }

        public int NotTestedPointCheckoutCount { get; set; }

        public int NotRequiredPointCheckoutCount { get; set; }

        public int UnableToTestPointCheckoutCount { get; set; }

        public int PassedWiringCheckoutCount { get; set; }

        public int FailedWiringCheckoutCount { get; set; }

        public int NotTestedWiringCheckoutCount { get; set; }

        public int NotRequiredWiringCheckoutCount { get; set; }

        public int UnableToTestWiringCheckoutCount { get; set; }

        public int PassedFuncCheckoutCount { get; set; }

        public int FailedFuncCheckoutCount { get; set; }

        public int NotTestedFuncCheckoutCount { get; set; }

        public int NotRequiredFuncCheckoutCount { get; set; }

        public int UnableToTestFuncCheckoutCount { get; set; }
    }

    /// <summary>
    /// The server version a project was last synced to, one row per project.
    /// </summary>
    public class ProjectVersion : BaseEntity
    {
        [Ignore]
        public override string Guid { get; set; }

        public string CurrentVersionId { get; set; }

        public int CloudVersionId { get; set; }
    }

    public class User : BaseEntity
    {
        [Ignore]
        public override string Guid { get; set; }

        [Ignore]
        public override int ProjectId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }
    }

    /// <summary>
    /// Name under which some code refers to a project; stored projects are the Project table of
    /// the other model namespace.
    /// </summary>
    public class Project
    {
    }
}
