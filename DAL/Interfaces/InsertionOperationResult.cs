namespace Honeywell.CPOpen.Tool.ICS.DAL.Interfaces
{
    /// <summary>
    /// Result of an insert: OperationResult is 1 on success and 0 on failure; insertItem is the
    /// inserted entity (the list for InsertAll).
    /// </summary>
    public class InsertionOperationResult
    {
        public int OperationResult { get; set; }

        public object insertItem { get; set; }
    }
}
