/*
 * Declares one read-only flag that tells whether the caller is on the UI thread.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    public interface IUIThreadChecker
    {
        bool IsUIThread { get; }
    }
}
