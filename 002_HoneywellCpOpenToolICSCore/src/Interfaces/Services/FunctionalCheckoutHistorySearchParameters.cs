/*
 * Optional project and SOOId filters for functional checkout history searches.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public class FunctionalCheckoutHistorySearchParameters
    {
        public int? ProjectId { get; set; }
        public int? SOOId { get; set; }
    }
}
