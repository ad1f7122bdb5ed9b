/*
 * Declares the controller service: filtered and paged queries, recalculation of checkout
 * percentage, duplicate detection, mapping and unmapping of unique ids, and controller counts per
 * project.
 */
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public interface IControllerService : IService<ControllerCoreModel>
    {
        IEnumerable<ControllerCoreModel> GetFiltered(ControllerSearchParameters filter);
        IEnumerable<ControllerCoreModel> GetFiltered(ControllerSearchParameters filter, int pageNum, int pageSize);
        /// <summary>
        /// The externalSource parameter is optional and defaults to null; the model and id
        /// overloads share it.
        /// </summary>
        bool RecalcCheckoutPercentage(ControllerCoreModel model, CheckoutType checkoutType, IEnumerable<object> externalSource = null);
        bool RecalcCheckoutPercentage(int controllerId, CheckoutType checkoutType, IEnumerable<object> externalSource = null);
        /// <summary>
        /// The found id comes back through the out parameter, which C# requires to be assigned
        /// whichever bool is returned.
        /// </summary>
        bool IsControllerDuplicate(string uniqueId, int mappedDeviceInstance, int projectId, out int controllerId);
        /// <summary>
        /// The resetUID parameter defaults to true, so callers that pass only the id get the reset.
        /// </summary>
        bool UnmapController(int controllerId, bool resetUID = true);
        bool MapOrUpdateControllerWithBarCodeScannedUniqueID(int selectedControllerId,string uniqueId, int mappedDeviceInstance);
        int GetTotalControllersCount(int projectId);
        int GetPlantControllersCount(int projectId);
        int GetUnitaryControllersCount(int projectId);
        /// <summary>
        /// Returns an IQueryable of ControllerDataPoints rather than ControllerCoreModel, so
        /// callers can compose further query operators before it runs.
        /// </summary>
        System.Linq.IQueryable<ControllerDataPoints> GetAllIQueryable();
    }
}
