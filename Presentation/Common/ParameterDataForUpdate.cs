using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Common
{
    /// <summary>
    /// Properties of one point to write, or, with empty values, to read again.
    /// </summary>
    public class ParameterDataForUpdate
    {
        public int PointId { get; set; }

        public List<UpdatedData> ListOfUpdatedData { get; set; }
    }

    /// <summary>
    /// One property of a point, by its view-model name, and its new value.
    /// </summary>
    public class UpdatedData
    {
        public string PropertyName { get; set; }

        public object Value { get; set; }
    }
}
