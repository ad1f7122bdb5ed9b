using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.ItemModel;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.AdvancedProperty
{
    /// <summary>
    /// Transitions acknowledged since they were last reported (the point's Acked_Transitions).
    /// </summary>
    public class AckedTransitions : TransitionFlags
    {
        public AckedTransitions(int bits) : base(bits)
        {
        }
    }
}
