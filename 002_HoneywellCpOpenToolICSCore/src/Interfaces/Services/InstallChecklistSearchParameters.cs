using Honeywell.CpOpen.Tool.ICS.Core.Model;
namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public class InstallChecklistSearchParameters
    {
        /// <summary>
        /// Gets or sets project id associated with point checkout search entity.
        /// </summary>
        public int? ProjectId;

        /// <summary>
        /// Field name kept as spelled; a null value leaves the controller criterion out.
        /// </summary>
        public int? ControlelrId;
    }
}
