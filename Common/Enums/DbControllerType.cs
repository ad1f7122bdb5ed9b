namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Controller type as stored in Controller.ControllerTypeId; each known model name has one.
    /// </summary>
    public enum DbControllerType
    {
        None = 0,
        CP_IPC = 1,
        CP_CORE = 2,
        CP_VAV = 3,
        CP_SPC = 4,
        CPO_VAV2A = 5,
        CP_HMI = 6
    }
}
