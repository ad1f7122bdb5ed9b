namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync
{
    /// <summary>
    /// Result of a batch operation with the processed entities typed as T.
    /// </summary>
    public class EntityOperationResult<T>
    {
        public bool IsSucceeded { get; set; }
        public T Entity { get; set; }
    }
}
