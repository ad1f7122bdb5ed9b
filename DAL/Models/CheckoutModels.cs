using Honeywell.CPOpen.Tool.ICS.DAL.AttributeWrapper;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using SQLite;

namespace Honeywell.CPOpen.Tool.ICS.DAL.Models
{
    /// <summary>
    /// One recorded point or wiring test.
    /// </summary>
    [TrackedAs(EntityType.PointHistory)]
    public class CheckoutTestHistory : BaseEntity
    {
        public int DataPointId { get; set; }

        public int CheckoutStatusId { get; set; }

        public int CheckoutType { get; set; }

        public string Comment { get; set; }

        public string EngineeringUnit { get; set; }

        public string StateText { get; set; }

        public string TestedBy { get; set; }

        public string TestedOn { get; set; }

        public float PresentValue { get; set; }

        public float RecordTestValue { get; set; }

        public float SensorOffset { get; set; }
    }

    /// <summary>
    /// A reason a test can fail or be skipped. ProjectId 0 marks the global reasons; CheckoutType
    /// is the mask of checkout kinds the reason applies to.
    /// </summary>
    [TrackedAs(EntityType.CheckoutReasons)]
    public class CheckoutReasons : BaseEntity
    {
        public string ReasonDescription { get; set; }

        public int CheckoutType { get; set; }
    }

    /// <summary>
    /// Links a point test to one of its reasons.
    /// </summary>
    [TrackedAs(EntityType.HistoryReasonMapper)]
    public class HistoryReasonMapper : BaseEntity
    {
        public int TestHistoryId { get; set; }

        public int ReasonId { get; set; }
    }

    /// <summary>
    /// One recorded functional checkout of a sequence of operation.
    /// </summary>
    [TrackedAs(EntityType.FunctionalCheckoutHistory)]
    public class FunctionalCheckoutHistory : BaseEntity
    {
        public int SOOId { get; set; }

        public int PlantId { get; set; }

        public int? SegmentId { get; set; }

        public int CheckoutStatus { get; set; }

        public string Comment { get; set; }

        public string TestedBy { get; set; }

        public string TestedOn { get; set; }
    }

    /// <summary>
    /// Links a functional checkout to one of its reasons.
    /// </summary>
    [TrackedAs(EntityType.FunctionalCheckoutReasonMapper)]
    public class FunctionalCheckoutReasonMapper : BaseEntity
    {
        public int FunctionalCheckoutHistoryId { get; set; }

        public int ReasonId { get; set; }
    }

    [TrackedAs(EntityType.Segment)]
    public class Segment : BaseEntity
    {
        public string Name { get; set; }

        public string TypicalSegmentGuid { get; set; }

        public int PlantId { get; set; }

        public int ControllerId { get; set; }

        public int FunctionalCheckoutPercentage { get; set; }
    }

    /// <summary>
    /// A sequence of operation step of a plant or segment.
    /// </summary>
    [TrackedAs(EntityType.SOO)]
    public class SOO : BaseEntity
    {
        public string Text { get; set; }

        public string LibOptionId { get; set; }

        public int PlantId { get; set; }

        public int? SegmentId { get; set; }

        public int DisplayPosition { get; set; }

        public int CheckoutStatus { get; set; }
    }

    /// <summary>
    /// Installation state of one controller, keyed by the controller's Id.
    /// </summary>
    [TrackedAs(EntityType.IcsInstallChecklist_V1)]
    public class InstallChecklist : BaseEntity
    {
        [Ignore]
        public override int Id { get; set; }

        [Ignore]
        public override string Guid { get; set; }

        [PrimaryKey]
        public int ControllerId { get; set; }

        public bool IsControllerInstalled { get; set; }

        public string ControllerInstallationComment { get; set; }

        public bool IsNetworkInstalled { get; set; }

        public string NetworkInstallationComment { get; set; }

        public bool IsPowerLineInstalled { get; set; }

        public string PowerLineInstallationComment { get; set; }

        public bool IsPointWired { get; set; }

        public string PointWiringComment { get; set; }
    }
}
