using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    /// <summary>
    /// Representing AnalogCounter object in BacNet.
    /// </summary>
    public class AccPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
        #region Methods

        /// <summary>
        /// Strings and the timestamp array start empty rather than null, and the history list
        /// starts empty, so callers can read them without null checks.
        /// </summary>
        public AccPointCheckoutCoreModel()
        {
            this.EngineeringUnit = string.Empty;
            this.TerminalAddress = string.Empty;
            this.Reliability = string.Empty;
            this.PreScale = string.Empty;
            // Three timestamp slots, one per event transition, each starting empty.
            this.EventTimeStamp = new[]
                {
                    string.Empty,
                    string.Empty,
                    string.Empty
                };
            this.PointTestHistory = new List<PointTestRecord>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Mode has no PropertyDetails attribute.
        /// </summary>
        public Mode Mode { get; set; }

        /// <summary>
        /// Current event
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.Editable, 36)]
        public int EventState { get; set; }

        /// <summary>
        /// Broad classification of the location of the Point within the controller.
        /// </summary>
        [PropertyDetails(Source.ParameterDB, IsEditable.Editable, 532)]
        public string TerminalAddress { get; set; }

        /// <summary>
        /// Engineering units of the present value of the object.
        /// </summary>
        [PropertyDetails(Source.Database, IsEditable.Editable)]
        public string EngineeringUnit { get; set; }

        /// <summary>
        /// indicates the present value.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.NonEditable, 85)]
        public float PresentValue { get; set; }

        /// <summary>
        /// Indicates whether an object has been placed in an
        /// out-of-service state for maintenance or to
        /// modify the object property values.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.NonEditable, 81)]
        public bool OutOfService { get; set; }

        /// <summary>
        /// Provides an indication of whether the Present_Value or the operation of the
        /// object is “Normal” or ”Error” for any of a variety of local controller or link-specific reasons.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.Editable, 103)]
        public string Reliability { get; set; }

        /// <summary>
        /// pulse rate is provided to the controller that the Analog Counter is bound
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.NonEditable, 186)]
        public float PulseRate { get; set; }

        /// <summary>
        /// Scale for Pre_Scale was determined at configuration and will multiply together
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.Editable, 187)]
        public float Scale { get; set; }

        /// <summary>
        /// Prescale value expressed as Multiplier / Moduleus
        /// </summary>
        [PropertyDetails(Source.ParameterDB, IsEditable.Editable, 185)]
        public string PreScale { get; set; }

        /// <summary>
        /// Accumulated value prior to last ClearValue
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.Editable, 190)]
        public float ValueBeforeChange { get; set; }

        /// <summary>
        /// Accumulated value when last ClearValue was executed.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.NonEditable, 191)]
        public float ValueSet { get; set; }

        /// <summary>
        /// maximum possible value for present value
        /// </summary>
        [PropertyDetails(Source.ParameterDB, IsEditable.NonEditable, 65)]
        public float MaxPresentValue { get; set; }

        /// <summary>
        /// In each attribute the number is the protocol property id the value maps to.
        /// </summary>
        [PropertyDetails(Source.ParameterDB, IsEditable.Editable, 182)]
        public int LimitMonitoringInterval { get; set; }

        /// <summary>
        /// The flags are packed into one byte.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.NonEditable, 111)]
        public byte StatusFlags { get; set; }

        /// <summary>
        /// Specifies an optional minimum period of time that the
        /// Present_Value must remain in an out of range condition before a TO_OFFNORMAL event is generated.
        /// </summary>
        [PropertyDetails(Source.ParameterDB, IsEditable.NonEditable, 113)]
        public int TimeDelay { get; set; }

        [PropertyDetails(Source.ParameterDB, IsEditable.NonEditable, 45)]
        public float HighLimit { get; set; }

        [PropertyDetails(Source.ParameterDB, IsEditable.NonEditable, 59)]
        public float LowLimit { get; set; }

        [PropertyDetails(Source.ParameterDB, IsEditable.NonEditable, 52)]
        public byte LimitEnable { get; set; }

        [PropertyDetails(Source.ParameterDB, IsEditable.NonEditable, 35)]
        public byte EventEnable { get; set; }

        [PropertyDetails(Source.ParameterDB, IsEditable.NonEditable, 17)]
        public int NotificationClass { get; set; }

        [PropertyDetails(Source.ParameterDB, IsEditable.NonEditable, 72)]
        public int NotifyType { get; set; }

        /// <summary>
        /// The array length set in the constructor is three; assigning a different array replaces
        /// that shape.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.Editable, 130)]
        public string[] EventTimeStamp { get; set; }

        /// <summary>
        /// The property id here is 0.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.Editable, 0)]
        public byte AckedTransitions { get; set; }

        /// <summary>
        /// Test history is held only in the local database; -1 marks that it has no protocol
        /// property id.
        /// </summary>
        [PropertyDetails(Source.Database, IsEditable.Editable, -1)]
        public List<PointTestRecord> PointTestHistory { get; set; }

        /// <summary>
        /// EventInhibit, EventEnrollment and TransitionEvents are written to the controller and are
        /// not set by the constructor, so they may be null or 0.
        /// </summary>
        [PropertyDetails(Source.Controller, IsEditable.Editable, 354)]
        public int EventInhibit { get; set; }

        [PropertyDetails(Source.Controller, IsEditable.Editable, 671)]
        public string EventEnrollment { get; set; }

        [PropertyDetails(Source.Controller, IsEditable.Editable, 352)]
        public string TransitionEvents { get; set; }

        #endregion
    }
}
