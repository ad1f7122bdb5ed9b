using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Extensions;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// A row of a controller's point list, filled from the PointEntityModel of the point summary
    /// coordinator (the PointSummaryCoreModel properties).
    /// </summary>
    public class PointSummaryViewModel
    {
        private bool _outOfService;
        private string _priorityArray;
        private string _allStates;

        public int DataPointId { get; set; }

        public string DataPointName { get; set; }

        public DataPointType DataPointType { get; set; }

        public string PresentValue { get; set; }

        public string EngineeringUnit { get; set; }

        /// <summary>
        /// Name of the state the present value selects, for binary and multi-state points.
        /// </summary>
        public string StateText { get; set; }

        /// <summary>
        /// Manual while the point is out of service or commanded through its priority array.
        /// </summary>
        public Mode DataPointMode { get; set; }

        public string EventState { get; set; }

        public PointCheckoutStatus PointCheckoutStatus { get; set; }

        public PointCheckoutStatus WiringCheckoutStatus { get; set; }

        public static PointSummaryViewModel From(PointEntityModel pointEntityModel)
        {
            var viewModel = new PointSummaryViewModel();
            viewModel.Update(pointEntityModel);
            return viewModel;
        }

        /// <summary>
        /// Takes the point's identity from the common data and every property read without error;
        /// used again for the values read from the controller later.
        /// </summary>
        public void Update(PointEntityModel pointEntityModel)
        {
            if (pointEntityModel.PointEntityCommonData != null)
            {
                DataPointId = pointEntityModel.PointEntityCommonData.PointId;
                DataPointType = (DataPointType)PointDataConverter.GetDbPointTypeId((int)pointEntityModel.PointEntityCommonData.PointType);
            }

            foreach (EntityPropertyModel property in pointEntityModel.ListOfPropertyDetailsModel)
            {
                if (property.IsError)
                {
                    continue;
                }

                switch (property.Name)
                {
                    case "PointName":
                        DataPointName = property.Value.ToDisplayString();
                        break;
                    case "PresentValue":
                        PresentValue = property.Value.ToDisplayString();
                        break;
                    case "EngineeringUnit":
                        EngineeringUnit = property.Value.ToDisplayString();
                        break;
                    case "StateText":
                        _allStates = property.Value.ToDisplayString();
                        break;
                    case "EventState":
                        EventState = property.Value.ToEventStateString();
                        break;
                    case "OutOfService":
                        _outOfService = property.Value.ToBool();
                        break;
                    case "PriorityArray":
                        _priorityArray = property.Value.ToDisplayString();
                        break;
                    case "CheckoutStatus":
                        PointCheckoutStatus = (PointCheckoutStatus)property.Value.ToInt();
                        break;
                    case "WiringCheckoutStatus":
                        WiringCheckoutStatus = (PointCheckoutStatus)property.Value.ToInt();
                        break;
                }
            }

            DataPointMode = _outOfService || PointDataConverter.GetMode(_priorityArray) == Mode.Manual ? Mode.Manual : Mode.Auto;
            StateText = GetStateText();
        }

        /// <summary>
        /// Binary states count from 0, multi-state states from 1; without a name for the state the
        /// present value itself is shown.
        /// </summary>
        private string GetStateText()
        {
            int index = PresentValue.ToInt();
            if (DataPointType == DataPointType.MultiStateInput || DataPointType == DataPointType.MultiStateOuput || DataPointType == DataPointType.MutiStateValue)
            {
                index--;
            }

            string[] states = string.IsNullOrEmpty(_allStates) ? new string[0] : _allStates.Split(';');
            return index >= 0 && index < states.Length ? states[index] : PresentValue;
        }
    }
}
