/*
 * Callbacks that hand a chosen SOOCoreModel or output point summary to the activity that
 * implements them.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public interface IFunctionalCheckoutActivity
    {
        void OnSooSelected(SOOCoreModel selectedSoo);
        void OnOutputPointSelected(FCPointSummaryViewModel outputModel);
    }
}
