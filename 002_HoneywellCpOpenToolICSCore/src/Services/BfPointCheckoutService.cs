/*
 * Checkout service for binary flag points, storing data in the BinaryFlag repository. Saving,
 * history and status handling come from BasePointCheckoutService. Reading maps the stored
 * BinaryFlag row for a point into a BfPointCheckoutCoreModel.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CpOpen.Tool.ICS.Core;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class BfPointCheckoutService : BasePointCheckoutService<BinaryFlag, BfPointCheckoutCoreModel>, IPointCheckoutService<BfPointCheckoutCoreModel>
    {
        /// <summary>
        /// Passes every dependency through to the base class unchanged.
        /// </summary>
        public BfPointCheckoutService(IRepository<BinaryFlag> specificPointRepository,
                                      IPointHistoryService pointCheckoutHistoryService,
                                      IDataPointService datapointService,
                                      IControllerService controllerService,
                                      IPlantService plantService,
                                      IHistoryReasonMapperService historyReasonService,
                                      IOpenProjectManager openProjectManager)
            : base(specificPointRepository, pointCheckoutHistoryService, datapointService, controllerService, plantService, historyReasonService, openProjectManager)
        {
        }

        /// <summary>
        /// Fetches the point's BinaryFlag row by data point id and converts it with the shared
        /// ObjectMapper instance.
        /// </summary>
        public BfPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType = CheckoutType.Point)
        {
            var dbModel = GetSpecificPointData(pointId);
            return ObjectMapper.GetInstance().Map<BfPointCheckoutCoreModel, BinaryFlag>(dbModel);
        }
    }
}
