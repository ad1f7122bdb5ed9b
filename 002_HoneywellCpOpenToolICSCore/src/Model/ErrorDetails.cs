/*
 * Carries one error's class and code as unsigned values, an error flag, and two strings, one raw
 * and one meant for display.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class ErrorDetails 
    {
        public uint ErrorClass { get; set; }

        public uint ErrorCode { get; set; }

        public bool IsError { get; set; }

        public string ErrorString { get; set; }
        public string DisplayErrorString { get; set; }
    }
}
