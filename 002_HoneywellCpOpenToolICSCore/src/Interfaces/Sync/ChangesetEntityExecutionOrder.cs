/*
 * Lists the changeset entity kinds in declaration order, from Project through InstallChecklist,
 * with implicit values counting up from zero.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync
{
    /// <summary>
    /// IChangesetEntityProcessor.GetExecutionOrder returns this enum, so each processor reports one
    /// of these members. Inserting a new member shifts the implicit value of every later member.
    /// </summary>
    public enum ChangesetEntityExecutionOrder
    {
        Project,
        Subnet,
        PlantController,
        Channel,
        UnitaryController,
        Plant,
        Segment,
        SOO,
        Datapoint,
        ParameterPoint,
        DataPointGroup,
        AnalogValue,
        BinaryValue,
        MultiStateValue,
        AnalogInput,
        AnalogOutput,
        BinaryInput,
        BinaryOutput,
        Accumulator,
        AnalogFlag,
        BinaryFlag,
        Board,
        PinPointBinding,
        CheckoutTestHistory,
        CheckoutReasons,
        HistoryReasonMapper,
        FunctionalCheckoutHistory,
        FunctionalCheckoutReasonMapper,
        InstallChecklist
    }
}
