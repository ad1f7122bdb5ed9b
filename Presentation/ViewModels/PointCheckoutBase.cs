using System;
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Extensions;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.AdvancedProperty;
using ModeType = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums.Mode;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// What the point checkout and advanced properties screens show of one point. Each point type
    /// adds its own members; the screens also read members by the names in the property templates.
    /// Filled from the PointEntityModel that the point checkout coordinator returns or raises:
    /// each property of the model sets the member of the same Core name.
    /// </summary>
    public abstract class PointCheckoutBase : ObservableViewModel
    {
        private const string PriorityArrayName = "PriorityArray";

        /// <summary>
        /// Core property names whose view model member has another name.
        /// </summary>
        private static readonly Dictionary<string, string> RenamedProperties = new Dictionary<string, string>
        {
            { "PointType", nameof(Type) },
            { "EventTimeStamp", nameof(EventTimeStamps) },
            { "InactiveText", "InActiveText" },
            { "ElapsedTimeEE", "ElapsedTimeEEObjectId" },
            { "ChangeOfStateCountEE", "ChangeOfStateCountEEObjectId" },
            { "EventEnrollment", "EventEnrollmentObjectId" }
        };

        protected PointCheckoutBase()
        {
            PointTestHistory = new List<PointTestRecord>();
        }

        public int PointId { get => Get<int>(); set => Set(value); }

        public string PointName { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// Short point type name, such as "AI".
        /// </summary>
        public string Type { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// "Passed", "Failed", "UnableToTest", "NotTested" or "NotRequired"; null when the point
        /// has no status.
        /// </summary>
        public string CheckoutStatus { get => Get<string>(); set => Set(value); }

        public string WiringCheckoutStatus { get => Get<string>(); set => Set(value); }

        public string EventState { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// "OutOfService" while the point is out of service, otherwise "Manual" while a priority
        /// array slot commands it, otherwise "Auto".
        /// </summary>
        public string Mode { get => Get<string>(); set => Set(value); }

        public bool OutOfService { get => Get<bool>(); set => Set(value); }

        public NotifyType NotifyType { get => Get<NotifyType>(); set => Set(value); }

        public EventEnable EventEnable { get => Get<EventEnable>(); set => Set(value); }

        public List<PointTestRecord> PointTestHistory { get => Get<List<PointTestRecord>>(); set => Set(value); }

        public int InstanceId { get => Get<int>(); set => Set(value); }

        /// <summary>
        /// Packed BACnet object identifier of the point.
        /// </summary>
        public int ObjectId { get => Get<int>(); set => Set(value); }

        public string Description { get => Get<string>(); set => Set(value); }

        public string ControllerName { get => Get<string>(); set => Set(value); }

        public string PlantName { get => Get<string>(); set => Set(value); }

        public string Reliability { get => Get<string>(); set => Set(value); }

        public int EventInhibit { get => Get<int>(); set => Set(value); }

        public TransitionEvents TransitionEvents { get => Get<TransitionEvents>(); set => Set(value); }

        public int StatusFlags { get => Get<int>(); set => Set(value); }

        public int TimeDelay { get => Get<int>(); set => Set(value); }

        public int NotificationClass { get => Get<int>(); set => Set(value); }

        public string EventTimeStamps { get => Get<string>(); set => Set(value); }

        public AckedTransitions AckedTransitions { get => Get<AckedTransitions>(); set => Set(value); }

        /// <summary>
        /// Called on the UI thread with the out-of-service flag whenever it is received.
        /// </summary>
        public EventHandler<EventArgs<bool>> RaiseOutOfServicePropertyChanged { get; set; }

        /// <summary>
        /// Takes the point's identity from the common data and every property read without error.
        /// </summary>
        public void Update(PointEntityModel pointEntityModel)
        {
            PointEntityCommon common = pointEntityModel.PointEntityCommonData;
            if (common != null)
            {
                PointId = common.PointId;
                InstanceId = common.PointInstanceId;
                ObjectId = common.PointType.ToObjectId(common.PointInstanceId);
            }

            if (pointEntityModel.ListOfPropertyDetailsModel == null)
            {
                return;
            }

            foreach (EntityPropertyModel property in pointEntityModel.ListOfPropertyDetailsModel)
            {
                if (!property.IsError)
                {
                    Update(property.Name, property.Value);
                }
            }
        }

        /// <summary>
        /// Sets the member for one Core property; a property the view model does not show is
        /// ignored.
        /// </summary>
        public void Update(string propertyName, object value)
        {
            string name;
            if (!RenamedProperties.TryGetValue(propertyName, out name))
            {
                name = propertyName;
            }

            if (name == nameof(Type) && !(value is DbPointType))
            {
                // Read from the controller, the point type is the BACnet object type number.
                value = (DbPointType)PointDataConverter.GetDbPointTypeId(value.ToInt());
            }

            if (name == nameof(EventState))
            {
                EventState = value.ToEventStateString();
            }
            else if (!this.SetConverted(name, value))
            {
                return;
            }

            OnPropertyUpdated(name);
        }

        /// <summary>
        /// Works out the values that follow from a received one, and tells the screen.
        /// </summary>
        protected virtual void OnPropertyUpdated(string propertyName)
        {
            if (propertyName != nameof(OutOfService) && propertyName != PriorityArrayName)
            {
                return;
            }

            if (OutOfService)
            {
                Mode = "OutOfService";
            }
            else
            {
                Mode = PointDataConverter.GetMode(Get<string>(PriorityArrayName)) == ModeType.Manual ? "Manual" : "Auto";
            }

            if (propertyName == nameof(OutOfService))
            {
                RaiseOnUIThread(() => RaiseOutOfServicePropertyChanged, OutOfService);
            }
        }
    }
}
