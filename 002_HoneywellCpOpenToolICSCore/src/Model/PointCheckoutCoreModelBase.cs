/*
 * Common base for point checkout models. It adds point, plant and controller identity, plus
 * checkout and wiring-checkout status, to BaseCoreModel and implements IDataPoint. Its constructor
 * sets seven string properties to empty, so derived constructors start from non-null text.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class PointCheckoutCoreModelBase : BaseCoreModel, IDataPoint
    {
        /// <summary>
        /// The field is static, so one value is shared by every instance and every derived class.
        /// The new modifier hides any inherited member of the same name.
        /// </summary>
        public static new Type T;

        /// <summary>
        /// Reading or writing Guid always throws NotImplementedException, so code that handles
        /// BaseCoreModel objects generically must not touch Guid on this type.
        /// </summary>
        public override string Guid
        {
            get
            {
                throw new NotImplementedException("Guid property does not appliable for this model");
            }
            set
            {
                throw new NotImplementedException("Guid property does not appliable for this model");
            }
        }

        /// <summary>
        /// Id also throws on both get and set, so reading every property by reflection throws on
        /// this type unless Id and Guid are skipped. The integer ids below are the identifiers this
        /// class defines.
        /// </summary>
        public override int Id
        {
            get
            {
                throw new NotImplementedException("Id property does not appliable for this model");
            }
            set
            {
                throw new NotImplementedException("Id property does not appliable for this model");
            }
        }

        public PointCheckoutCoreModelBase():base()
        {
            PointName = string.Empty;
            Description = string.Empty;
            PlantName = string.Empty;
            ControllerName = string.Empty;
            EngineeringUnit = string.Empty;
            Characteristics = string.Empty;
            DeviceType = string.Empty;

        }

        #region for belebase
        /// <summary>
        /// InstanceId, DataPointId, ObjectId and ControllerId carry no PropertyDetails attribute,
        /// unlike every property after them.
        /// </summary>
        public int InstanceId { get; set; }
        #endregion
        public int DataPointId { get; set; }
        public int ObjectId { get; set; }
        public int ControllerId { get; set; }
        
        [PropertyDetails(Source.Other, IsEditable.True, 77)]
        public string PointName { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True, 79)]
        public DbPointType PointType { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public String PlantName { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public String ControllerName { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public int ControllerInstanceNumber { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public string Description { get; set; }
        /// <summary>
        /// CheckoutStatus and WiringCheckoutStatus share the PointCheckoutStatus type but are set
        /// separately. Both start at the enum's zero value.
        /// </summary>
        [PropertyDetails(Source.Other, IsEditable.True)]
        public PointCheckoutStatus CheckoutStatus { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public PointCheckoutStatus WiringCheckoutStatus { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public String EngineeringUnit { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public String DeviceType { get; set; }
        [PropertyDetails(Source.Other, IsEditable.True)]
        public String Characteristics { get; set; }
    }
}
