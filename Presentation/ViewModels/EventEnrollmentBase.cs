using System.Globalization;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.Extensions;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels.AdvancedProperty;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels
{
    /// <summary>
    /// What the event enrollment screen shows of one event enrollment object. Filled from the
    /// PointEntityModel of the event enrollment coordinator (the EventEnrollmentCoreModel
    /// properties); the limits, deadband, reference and time delay come out of its event
    /// parameters.
    /// </summary>
    public abstract class EventEnrollmentBase : ObservableViewModel
    {
        private const string EventParametersName = "EventParameters";

        protected EventEnrollmentBase()
        {
            TransitionEvents = new TransitionEvents(0);
        }

        public string Name { get => Get<string>(); set => Set(value); }

        public string Description { get => Get<string>(); set => Set(value); }

        /// <summary>
        /// Packed BACnet object identifier of the event enrollment.
        /// </summary>
        public int ObjectId { get => Get<int>(); set => Set(value); }

        public string EventType { get => Get<string>(); set => Set(value); }

        public NotifyType NotifyType { get => Get<NotifyType>(); set => Set(value); }

        public int NotificationClass { get => Get<int>(); set => Set(value); }

        public int ToNormalTimeDelay { get => Get<int>(); set => Set(value); }

        public string TimeDelay { get => Get<string>(); set => Set(value); }

        public string HighLimit { get => Get<string>(); set => Set(value); }

        public string LowLimit { get => Get<string>(); set => Set(value); }

        public TransitionEvents TransitionEvents { get => Get<TransitionEvents>(); set => Set(value); }

        /// <summary>
        /// Takes the object identifier from the common data and every property read without error.
        /// </summary>
        public void Update(PointEntityModel pointEntityModel)
        {
            PointEntityCommon common = pointEntityModel.PointEntityCommonData;
            if (common != null)
            {
                ObjectId = common.PointType.ToObjectId(common.PointInstanceId);
            }

            if (pointEntityModel.ListOfPropertyDetailsModel == null)
            {
                return;
            }

            foreach (EntityPropertyModel property in pointEntityModel.ListOfPropertyDetailsModel.Where(x => !x.IsError))
            {
                if (property.Name == EventParametersName)
                {
                    SetEventParameters(property.Value.ToDisplayString());
                }
                else
                {
                    this.SetConverted(property.Name, property.Value);
                }
            }
        }

        /// <summary>
        /// Event parameters read as "kind: name value, name value, ...", for example
        /// "out-of-range: time-delay 60, low-limit 12, high-limit 26, deadband 1". Each named value
        /// sets the member of that name ("low-limit" sets LowLimit); names without a member are
        /// skipped.
        /// </summary>
        private void SetEventParameters(string eventParameters)
        {
            if (string.IsNullOrEmpty(eventParameters))
            {
                return;
            }

            string parameters = eventParameters.Substring(eventParameters.IndexOf(':') + 1);
            foreach (string parameter in parameters.Split(','))
            {
                string[] nameAndValue = parameter.Trim().Split(new[] { ' ' }, 2);
                if (nameAndValue.Length == 2)
                {
                    string name = string.Concat(nameAndValue[0].Split('-').Where(x => x.Length > 0).Select(x => CultureInfo.InvariantCulture.TextInfo.ToTitleCase(x)));
                    this.SetConverted(name, nameAndValue[1].Trim());
                }
            }
        }
    }
}
