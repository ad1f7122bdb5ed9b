/*
 * Maps each event state to the label the point screens show, falling back to the enum's own text
 * for states without a label.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Common
{
    public static class PointPresenterHelper
    {
        /// <summary>
        /// The text the screens show for a point's event state.
        /// </summary>
        public static string GetEventStateString(EventState eventState)
        {
            switch (eventState)
            {
                case EventState.Normal:
                    return "Normal";
                case EventState.Fault:
                    return "Fault";
                case EventState.Offnormal:
                    return "Off-normal";
                case EventState.HighLimit:
                    return "High limit";
                case EventState.LowLimit:
                    return "Low limit";
                case EventState.LifeSafetyAlarm:
                    return "Life safety alarm";
                default:
                    // Enum.ToString gives the member name, or the number for a value with no
                    // defined member.
                    return eventState.ToString();
            }
        }
    }
}
