namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Position an analog output takes when the controller loses control of it, as stored in
    /// AnalogOutput.SafetyPosition.
    /// </summary>
    public enum AoSafetyPosition
    {
        Hold = 0,
        Minimum = 1,
        Maximum = 2
    }
}
