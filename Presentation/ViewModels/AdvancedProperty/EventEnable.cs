using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.ItemModel;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.AdvancedProperty
{
    /// <summary>
    /// Transitions that raise an event (the point's Event_Enable).
    /// </summary>
    public class EventEnable : TransitionFlags
    {
        public EventEnable(int bits) : base(bits)
        {
        }
    }
}
