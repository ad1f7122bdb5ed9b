using System;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common
{
    /// <summary>
    /// Exception of the application: Message is the technical text, UserMessage the text to show.
    /// </summary>
    public class BaseException : Exception
    {
        public BaseException(string message)
            : this(message, null, message)
        {
        }

        public BaseException(string message, string userMessage)
            : this(message, null, userMessage)
        {
        }

        public BaseException(string message, Exception innerException, string userMessage)
            : base(message, innerException)
        {
            UserMessage = userMessage;
        }

        public string UserMessage { get; }
    }
}
