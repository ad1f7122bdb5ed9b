/*
 * Checks ErrorDetailsProvider. GetErrorDetails builds a map keyed by property id from the
 * properties that carry an error, keeping the first error seen for a repeated id.
 * IsErrorForAnyProperty reports whether any property has an error. GetErrorString turns an error
 * class and code into text whose wording may depend on the class.
 */
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces.BacnetObjects;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Resource;
using Honeywell.CpOpen.Tool.ICS.Core.BacnetHandler;
using Xunit;

namespace Tests
{
    public class ErrorDetailsTests
    {
        [Fact]
        public void Error_details_keep_the_first_error_of_each_property_with_its_message()
        {
            // Property 85 has no error class or code set, while property 81 appears twice with
            // different errors.
            var properties = new List<BacnetProperty>
            {
                new BacnetProperty { PropertyId = 85 },
                new BacnetProperty { PropertyId = 81, ErrorClass = (uint)ErrorClass.ERROR_CLASS_PROPERTY, ErrorCode = (uint)ErrorCode.ERROR_CODE_UNKNOWN_PROPERTY },
                new BacnetProperty { PropertyId = 81, ErrorClass = (uint)ErrorClass.ERROR_CLASS_OBJECT, ErrorCode = (uint)ErrorCode.ERROR_CODE_UNKNOWN_OBJECT },
            };

            var details = ErrorDetailsProvider.GetErrorDetails(properties);

            // There is one entry, because 85 contributes nothing and the second 81 does not
            // replace the first.
            Assert.Single(details);
            Assert.Equal("unknown-property", details[81].ErrorString);
            Assert.True(ErrorDetailsProvider.IsErrorForAnyProperty(properties));
            // The range holds only the error-free property 85, so no error is reported.
            Assert.False(ErrorDetailsProvider.IsErrorForAnyProperty(properties.GetRange(0, 1)));
        }

        [Fact]
        public void Error_strings_depend_on_the_class_where_the_code_says_so()
        {
            Assert.Equal("UPDATED", ErrorDetailsProvider.GetErrorString(0, -1));
            Assert.Equal("Backup/Restore is already in progress, please try after some time",
                ErrorDetailsProvider.GetErrorString((int)ErrorClass.ERROR_CLASS_DEVICE, (int)ErrorCode.ERROR_CODE_CONFIGURATION_IN_PROGRESS));
            // The same code under the services class must give a different text from the one under
            // the device class.
            Assert.NotEqual(ErrorDetailsProvider.GetErrorString((int)ErrorClass.ERROR_CLASS_DEVICE, (int)ErrorCode.ERROR_CODE_CONFIGURATION_IN_PROGRESS),
                ErrorDetailsProvider.GetErrorString((int)ErrorClass.ERROR_CLASS_SERVICES, (int)ErrorCode.ERROR_CODE_CONFIGURATION_IN_PROGRESS));
        }
    }
}
