using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.ItemModel;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.AdvancedProperty
{
    /// <summary>
    /// Transitions that have occurred (the point's event transitions).
    /// </summary>
    public class TransitionEvents : TransitionFlags
    {
        public TransitionEvents(int bits) : base(bits)
        {
        }
    }
}
