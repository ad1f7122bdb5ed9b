/*
 * Repository write outcomes; Successful and SUCCESSFUL are the same value as Success.
 */
namespace Honeywell.CPOpen.Tool.ICS.DAL.Interfaces
{
    public enum DatabaseOperationResult
    {
        Fail = 0,
        Success = 1,
        Successful = Success,
        SUCCESSFUL = Success,
        UpdateFailed = 2,
        INVALID_INPUTS_ERROR = 3
    }
}
