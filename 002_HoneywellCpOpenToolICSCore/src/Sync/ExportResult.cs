/*
 * Export outcomes with explicit values from zero to three; Fail is the default zero.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Sync
{
    public enum ExportResult
    {
        Fail = 0,
        Success = 1,
        Synced = 2,
        ExpiredToken = 3
    }
}
