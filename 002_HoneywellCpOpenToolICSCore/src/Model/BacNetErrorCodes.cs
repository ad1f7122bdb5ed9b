/*
 * Turns a BACnet error class and error code pair into text for display. The switch selects on the
 * error code first; the class only matters for a few codes that have more than one message. Most
 * codes map to a lower-case hyphenated name, while some map to full sentences for the user. Codes
 * with no case, including the class-dependent ones whose inner switch finds no match, come back as
 * an empty string rather than null.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Resource;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public static class BacNetErrorCodes
    {
        /// <summary>
        /// errorClass is consulted only for CONFIGURATION_IN_PROGRESS, DEVICE_BUSY,
        /// INVALID_CONFIGURATION_DATA and the StatusFailedToDecodeData case; for example,
        /// GetErrorString(anyClass, (int)ErrorCode.ERROR_CODE_TIMEOUT) always returns "timeout".
        /// </summary>
        public static string GetErrorString(int errorClass, int errorCode)
        {
            // Starting from empty means any path that sets nothing, such as the inner switch at
            // the end finding no class, still returns an empty string.
            string error = string.Empty;

            switch (errorCode)
            {
                // The literal -1 is not taken from the ErrorCode enum; C# rejects duplicate case
                // labels, so no ErrorCode member used below can share this value or 500.
                case -1:
                    error = "UPDATED";
                    break;
                // Gives "Unknown error", which differs from unmapped codes; those fall to the
                // default and return an empty string.
                case (int)ErrorCode.ERROR_CODE_OTHER:
                    error = "Unknown error";
                    break;
                
                // A plain numeric code with its own message; the class is ignored, as it is for
                // -1.
                case 500:
                    error = "User account locked due to consecutive wrong password attempts." +
                            "Try again after some time.";
                    break;
                case (int)ErrorCode.ERROR_CODE_AUTHENTICATION_FAILED:
                    error = "authentication-failed";
                    break;
                case (int)ErrorCode.ERROR_CODE_CONFIGURATION_IN_PROGRESS:
                    // Device-class errors get the backup/restore sentence; any other class, such
                    // as services, gets the plain hyphenated name.
                    if (errorClass == (int)ErrorClass.ERROR_CLASS_DEVICE)
                    {
                        error = "Backup/Restore is already in progress, please try after some time";
                    }
                    else
                    {
                        error = "configuration-in-progress";
                    }
                    break;
                case (int)ErrorCode.ERROR_CODE_DEVICE_BUSY:
                    // Three outcomes: with class DEVICE the result is "Device is busy, can not
                    // accept the request", with class PROPERTY it is "Time out", and any other
                    // class gives "device-busy".
                    switch (errorClass)
                    {
                        case (int)ErrorClass.ERROR_CLASS_DEVICE:
                            error = "Device is busy, can not accept the request";
                            break;
                        case (int)ErrorClass.ERROR_CLASS_PROPERTY:
                            error = "Time out";
                            break;
                        default:
                            error = "device-busy";
                            break;
                    }
                    break;
                case (int)ErrorCode.ERROR_CODE_DYNAMIC_CREATION_NOT_SUPPORTED:
                    error = "dynamic-creation-not-supported";
                    break;
                // One of the few codes mapped to a full sentence instead of the hyphenated name;
                // read access denied below is another.
                case (int)ErrorCode.ERROR_CODE_FILE_ACCESS_DENIED:
                    error = "Unable to access the file, file access denied";
                    break;
                case (int)ErrorCode.ERROR_CODE_INCOMPATIBLE_SECURITY_LEVELS:
                    error = "incompatible-security-levels";
                    break;
                case (int)ErrorCode.ERROR_CODE_INCONSISTENT_PARAMETERS:
                    error = "inconsistent-parameters";
                    break;
                case (int)ErrorCode.ERROR_CODE_INCONSISTENT_SELECTION_CRITERION:
                    error = "inconsistent-selection-criterion";
                    break;
                case (int)ErrorCode.ERROR_CODE_INVALID_DATA_TYPE:
                    error = "invalid-data-type";
                    break;
                case (int)ErrorCode.ERROR_CODE_INVALID_FILE_ACCESS_METHOD:
                    error = "invalid-file-access-method";
                    break;
                case (int)ErrorCode.ERROR_CODE_INVALID_FILE_START_POSITION:
                    error = "invalid-file-start-position";
                    break;
                case (int)ErrorCode.ERROR_CODE_INVALID_OPERATOR_NAME:
                    error = "invalid-operator-name";
                    break;
                case (int)ErrorCode.ERROR_CODE_INVALID_PARAMETER_DATA_TYPE:
                    error = "invalid-parameter-data-type";
                    break;
                case (int)ErrorCode.ERROR_CODE_INVALID_TIME_STAMP:
                    error = "invalid-time-stamp";
                    break;
                case (int)ErrorCode.ERROR_CODE_KEY_GENERATION_ERROR:
                    error = "key-generation-error";
                    break;
                case (int)ErrorCode.ERROR_CODE_MISSING_REQUIRED_PARAMETER:
                    error = "missing-required-parameter";
                    break;
                case (int)ErrorCode.ERROR_CODE_NO_OBJECTS_OF_SPECIFIED_TYPE:
                    error = "no-objects-of-specified-type";
                    break;
                case (int)ErrorCode.ERROR_CODE_NO_SPACE_FOR_OBJECT:
                    error = "no-space-for-object";
                    break;
                case (int)ErrorCode.ERROR_CODE_NO_SPACE_TO_ADD_LIST_ELEMENT:
                    error = "no-space-to-add-list-element";
                    break;
                case (int)ErrorCode.ERROR_CODE_NO_SPACE_TO_WRITE_PROPERTY:
                    error = "no-space-to-write-property";
                    break;
                case (int)ErrorCode.ERROR_CODE_NO_VT_SESSIONS_AVAILABLE:
                    error = "no-vt-sessions-available";
                    break;
                case (int)ErrorCode.ERROR_CODE_OBJECT_DELETION_NOT_PERMITTED:
                    error = "object-deletion-not-permitted";
                    break;
                case (int)ErrorCode.ERROR_CODE_OBJECT_IDENTIFIER_ALREADY_EXISTS:
                    error = "object-identifier-already-exists";
                    break;
                case (int)ErrorCode.ERROR_CODE_OPERATIONAL_PROBLEM:
                    error = "operational-problem";
                    break;
                case (int)ErrorCode.ERROR_CODE_PASSWORD_FAILURE:
                    error = "password-failure";
                    break;
                case (int)ErrorCode.ERROR_CODE_PROPERTY_IS_NOT_A_LIST:
                    error = "property-is-not-a-list";
                    break;
                // Read access gets a sentence, while write access denied further on keeps the
                // hyphenated form.
                case (int)ErrorCode.ERROR_CODE_READ_ACCESS_DENIED:
                    error = "Unable to read the property, read access denied";
                    break;
                case (int)ErrorCode.ERROR_CODE_SECURITY_NOT_SUPPORTED:
                    error = "security-not-supported";
                    break;
                case (int)ErrorCode.ERROR_CODE_SERVICE_REQUEST_DENIED:
                    error = "service-request-denied";
                    break;
                case (int)ErrorCode.ERROR_CODE_TIMEOUT:
                    error = "timeout";
                    break;
                case (int)ErrorCode.ERROR_CODE_UNKNOWN_OBJECT:
                    error = "unknown-object";
                    break;
                case (int)ErrorCode.ERROR_CODE_UNKNOWN_PROPERTY:
                    error = "unknown-property";
                    break;
                case (int)ErrorCode.ERROR_CODE_UNKNOWN_VT_CLASS:
                    error = "unknown-vt-class";
                    break;
                case (int)ErrorCode.ERROR_CODE_UNKNOWN_VT_SESSION:
                    error = "unknown-vt-session";
                    break;
                case (int)ErrorCode.ERROR_CODE_UNSUPPORTED_OBJECT_TYPE:
                    error = "unsupported-object-type";
                    break;
                case (int)ErrorCode.ERROR_CODE_VALUE_OUT_OF_RANGE:
                    error = "value-out-of-range";
                    break;
                case (int)ErrorCode.ERROR_CODE_VT_SESSION_ALREADY_CLOSED:
                    error = "vt-session-already-closed";
                    break;
                case (int)ErrorCode.ERROR_CODE_VT_SESSION_TERMINATION_FAILURE:
                    error = "vt-session-termination-failure";
                    break;
                case (int)ErrorCode.ERROR_CODE_WRITE_ACCESS_DENIED:
                    error = "write-access-denied";
                    break;
                case (int)ErrorCode.ERROR_CODE_CHARACTER_SET_NOT_SUPPORTED:
                    error = "character-set-not-supported";
                    break;
                case (int)ErrorCode.ERROR_CODE_INVALID_ARRAY_INDEX:
                    error = "invalid-array-index";
                    break;
                case (int)ErrorCode.ERROR_CODE_COV_SUBSCRIPTION_FAILED:
                    error = "cov-subscription-failed";
                    break;
                case (int)ErrorCode.ERROR_CODE_NOT_COV_PROPERTY:
                    error = "not-cov-property";
                    break;
                case (int)ErrorCode.ERROR_CODE_OPTIONAL_FUNCTIONALITY_NOT_SUPPORTED:
                    error = "optional-functionality-not-supported";
                    break;
                case (int)ErrorCode.ERROR_CODE_INVALID_CONFIGURATION_DATA:
                    // Only the services class gets the backup/restore wording; every other class
                    // gets "invalid-configuration-data".
                    if (errorClass == (int)ErrorClass.ERROR_CLASS_SERVICES)
                    {
                        error = "Could not proceed with backup/restore, invalid configuration data";
                    }
                    else
                    {
                        error = "invalid-configuration-data";
                    }
                    break;
                // A code outside the hyphenated set, mapped straight to a plain sentence.
                case (int)ErrorCode.ERROR_CODE_NO_FACTORY_CURVE_IN_VAV:
                    error = "No factory curve in the VAV";
                    break;
                // This label and the inner cases compare against ResponseCode values, not
                // ErrorCode. For example, code StatusFailedToDecodeData with class
                // StatusFailedToSendRequest gives "Failed to send request:- buffer full". The
                // inner switch has no default, so any other class leaves the result empty.
                case ((int)ResponseCode.StatusFailedToDecodeData):
                    switch(errorClass)
                    {
                        case ((int)ResponseCode.StatusFailedToDecodeData):
                            error = "Failed to decode data";
                            break;
                        case ((int)ResponseCode.StatusFailedToSendRequest):
                            error = "Failed to send request:- buffer full";
                            break;
                    }
                break;
                // Unmapped codes return an empty string, so callers can test for empty to tell
                // that no text exists.
                default:
                    error = string.Empty;
                    break;
            }
            // Never null: every path assigns a string literal or string.Empty.
            return error;
        }
    }
}
