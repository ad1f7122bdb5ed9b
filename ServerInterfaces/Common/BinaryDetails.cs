using System;

namespace Honeywell.CPOpen.Tool.Server.Interfaces.Common
{
    /// <summary>
    /// Date and size of the application binary generated for one controller.
    /// </summary>
    public class BinaryDetails
    {
        public Guid ControllerGuid { get; set; }

        public string BinaryDate { get; set; }

        public string BinaryFileSize { get; set; }
    }
}
