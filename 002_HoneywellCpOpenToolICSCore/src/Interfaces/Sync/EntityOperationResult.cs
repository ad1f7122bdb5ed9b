/*
 * Pairs a success flag with the entity an operation produced; it is typed as object, so any entity
 * type fits.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync
{
    public class EntityOperationResult
    {
        public bool IsSucceeded { get; set; }
        public object Entity { get; set; }
    }
}
