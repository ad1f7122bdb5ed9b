namespace Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler
{
    using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
    using Honeywell.CPOpen.Tool.ICS.Core.Model;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// CLass to provide error related information.
    /// </summary>
    public static class ErrorDetailsProvider
    {
        /// <summary>
        /// check whether the response is an error
        /// </summary>
        /// <param name="errorClass">error class.</param>
        /// <param name="errorCode">error code.</param>
        /// <returns>true if error else false.</returns>
        public static bool IsError(uint errorClass, uint errorCode)
        {
            // Only class 0 with code 0 counts as success; any non-zero value in either one is an
            // error.
            if (errorClass == 0 && errorCode == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get Error String for the given class and code.
        /// </summary>
        /// <param name="errorClass">error class.</param>
        /// <param name="errorCode">error code.</param>
        /// <returns>Error string.</returns>
        public static string GetErrorString(int errorClass, int errorCode)
        {
            return BacNetErrorCodes.GetErrorString(errorClass, errorCode);
        }

        /// <summary>
        /// Get Error details
        /// </summary>
        /// <param name="bacNetProperties">List of Bacnet property</param>
        /// <returns>Error details keyed by property id.</returns>
        public static Dictionary<int, ErrorDetails> GetErrorDetails(IEnumerable<BacnetProperty> bacNetProperties)
        {
            Dictionary<int, ErrorDetails> errorDetails = new Dictionary<int, ErrorDetails>();
            foreach (var bacnetProperty in bacNetProperties)
            {
                if (ErrorDetailsProvider.IsError(bacnetProperty.ErrorClass, bacnetProperty.ErrorCode))
                {
                    // The unsigned class and code are cast to Int32 for the lookup; values above
                    // Int32.MaxValue become negative.
                    string errorMessage = BacNetErrorCodes.GetErrorString((Int32)bacnetProperty.ErrorClass, (Int32)bacnetProperty.ErrorCode);

                    ErrorDetails errorDetail = new ErrorDetails
                    {
                        ErrorClass = bacnetProperty.ErrorClass,
                        ErrorCode = bacnetProperty.ErrorCode,
                        ErrorString = errorMessage,
                        IsError = true,
                        DisplayErrorString = errorMessage
                    };
                    // When several properties share a property id, only the first error is kept.
                    if (!errorDetails.ContainsKey((int)bacnetProperty.PropertyId))
                    {
                        errorDetails.Add((int)bacnetProperty.PropertyId, errorDetail);
                    }
                }
            }
            return errorDetails;
        }

        /// <summary>
        /// Returns true if any of the property has error.
        /// </summary>
        /// <param name="bacNetProperties">List of Bacnet property</param>
        /// <returns>returns true if any of the property has error.</returns>
        public static bool IsErrorForAnyProperty(IEnumerable<BacnetProperty> bacNetProperties)
        {
            // The sequence is enumerated twice here, once in GetErrorDetails and again in the
            // loop, so it should be a re-readable collection.
            var errorDetails = ErrorDetailsProvider.GetErrorDetails(bacNetProperties);

            foreach (var bacnetProperty in bacNetProperties)
            {
                // This is true exactly when the details map is non-empty, because every key in it
                // comes from one of these same properties.
                if(errorDetails.ContainsKey((int)bacnetProperty.PropertyId))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
