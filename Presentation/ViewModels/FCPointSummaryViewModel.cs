/*
 * Turns a PointEntityModel into one functional checkout row. From builds a new row through Update,
 * and Update can run again on the same row as later reads from the controller arrive. Update takes
 * the point's identity from the common data, copies the display properties it knows by name, and
 * then works out the Auto/Manual mode from the out-of-service flag and the priority array.
 * Properties that come back with an error, or with a name the switch does not list, leave the
 * member as it was.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Extensions;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// A point or parameter row of the functional checkout screens, filled from the
    /// PointEntityModel of the functional checkout point summary coordinator (PointSummaryCoreModel
    /// properties for points, ParameterPointCoreModel properties for parameters, plus the IsPinned
    /// and IsAdded flags).
    /// </summary>
    public class FCPointSummaryViewModel
    {
        /// <summary>
        /// These two are kept between Update calls, so the mode worked out at the end of Update
        /// still uses a flag or priority array from an earlier read when a later model does not
        /// carry that property.
        /// </summary>
        private bool _outOfService;
        private string _priorityArray;

        public FCPointSummaryViewModel()
        {
            // Starting these as empty, and using "?? string.Empty" when they are set, means the
            // screens never read null here.
            PresentValue = string.Empty;
            AllStates = string.Empty;
        }

        public int DataPointId { get; set; }

        public int InstanceNumber { get; set; }

        public FunctionalCheckOutPointTypeAnalogOrBinary DataPointType { get; set; }

        public string DataPointName { get; set; }

        public string PointDescription { get; set; }

        /// <summary>
        /// Manual while the point is out of service or commanded through its priority array.
        /// </summary>
        public Mode DataPointMode { get; set; }

        public string EventState { get; set; }

        public bool IsAdded { get; set; }

        public bool IsPinned { get; set; }

        public string PresentValue { get; set; }

        public string EngineeringUnit { get; set; }

        /// <summary>
        /// State names separated by ';'.
        /// </summary>
        public string AllStates { get; set; }

        public string NumberOfStates { get; set; }

        public static FCPointSummaryViewModel From(PointEntityModel pointEntityModel)
        {
            var viewModel = new FCPointSummaryViewModel();
            viewModel.Update(pointEntityModel);
            return viewModel;
        }

        /// <summary>
        /// Takes the point's identity from the common data and every property read without error;
        /// used again for the values read from the controller later.
        /// </summary>
        public void Update(PointEntityModel pointEntityModel)
        {
            // Without common data, the identity and type from an earlier Update stay as they were.
            if (pointEntityModel.PointEntityCommonData != null)
            {
                DataPointId = pointEntityModel.PointEntityCommonData.PointId;
                InstanceNumber = pointEntityModel.PointEntityCommonData.PointInstanceId;
                // The Core point type is read as a number, turned into a DbPointType id and then
                // matched against the functional checkout categories in GetPointType.
                DataPointType = GetPointType((DbPointType)PointDataConverter.GetDbPointTypeId((int)pointEntityModel.PointEntityCommonData.PointType));
            }

            foreach (EntityPropertyModel property in pointEntityModel.ListOfPropertyDetailsModel)
            {
                // A property read with an error keeps the value shown before, so one failed read
                // does not blank the column.
                if (property.IsError)
                {
                    continue;
                }

                switch (property.Name)
                {
                    // Either name fills the same column, so point rows and parameter rows can
                    // share one member.
                    case "PointName":
                    case "Name":
                        DataPointName = property.Value.ToDisplayString();
                        break;
                    case "Description":
                        PointDescription = property.Value.ToDisplayString();
                        break;
                    // A default value also fills PresentValue. When a model carries both
                    // properties, the one later in the list is what shows.
                    case "PresentValue":
                    case "DefaultValue":
                        PresentValue = property.Value.ToDisplayString() ?? string.Empty;
                        break;
                    case "EngineeringUnit":
                    case "Unit":
                        EngineeringUnit = property.Value.ToDisplayString();
                        break;
                    case "StateText":
                        AllStates = property.Value.ToDisplayString() ?? string.Empty;
                        break;
                    case "NumberOfStates":
                        NumberOfStates = property.Value.ToDisplayString();
                        break;
                    case "EventState":
                        EventState = property.Value.ToEventStateString();
                        break;
                    // Only noted here; the mode follows from it after the loop.
                    case "OutOfService":
                        _outOfService = property.Value.ToBool();
                        break;
                    case "PriorityArray":
                        _priorityArray = property.Value.ToDisplayString();
                        break;
                    case "IsPinned":
                        IsPinned = property.Value.ToBool();
                        break;
                    case "IsAdded":
                        IsAdded = property.Value.ToBool();
                        break;
                }
            }

            // An out-of-service point is Manual whatever its priority array holds. A point in
            // service is Manual only when GetMode reads the priority array as Manual, and Auto
            // otherwise. For example, with _outOfService false and no priority array read yet, the
            // result depends on what GetMode returns for null.
            DataPointMode = _outOfService || PointDataConverter.GetMode(_priorityArray) == Mode.Manual ? Mode.Manual : Mode.Auto;
        }

        /// <summary>
        /// Maps a Core point type to its functional checkout category. Any type without a case
        /// here, such as the PID types, falls to ParameterObject.
        /// </summary>
        private static FunctionalCheckOutPointTypeAnalogOrBinary GetPointType(DbPointType pointType)
        {
            switch (pointType)
            {
                case DbPointType.AnalogInput:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.NetworkInputObject;
                case DbPointType.AnalogOutput:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.NetworkOutputObject;
                case DbPointType.AnalogValue:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.NetworkValueObject;
                case DbPointType.BinaryInput:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.BinaryAnalogObject;
                case DbPointType.BinaryOutput:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.BinaryOutputObject;
                case DbPointType.BinaryValue:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.BinaryValueObject;
                case DbPointType.MultiStateInput:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.NetworkMultiStateInput;
                case DbPointType.MultiStateOutput:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.NetworkMultiStateOutput;
                case DbPointType.MultiStateValue:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.MultiStateValueObject;
                case DbPointType.Accumulator:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.AccumulatorObject;
                case DbPointType.AnalogVariable:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.NetworkIntegerValue;
                case DbPointType.BinaryVariable:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.NetworkPositiveInteger;
                default:
                    return FunctionalCheckOutPointTypeAnalogOrBinary.ParameterObject;
            }
        }
    }
}
