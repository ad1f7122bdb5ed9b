/*
 * Fetches an analog-flag point by id and returns it mapped to its checkout core model; storage and
 * the other service operations come from the generic base class it extends with the AnalogFlag
 * entity.
 */
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public class AfPointCheckoutService : BasePointCheckoutService<AnalogFlag,AfPointCheckoutCoreModel>
     , IPointCheckoutService<AfPointCheckoutCoreModel>, IService<AfPointCheckoutCoreModel>
    {

        public AfPointCheckoutService(
            IRepository<AnalogFlag> specificPointRepository,
          IPointHistoryService pointCheckoutHistoryService,
            IDataPointService datapointService,
            IControllerService controllerService,IPlantService plantService,
            IHistoryReasonMapperService historyReasonService,IOpenProjectManager openProjectManager)
            : base(specificPointRepository, pointCheckoutHistoryService,datapointService, controllerService,plantService,historyReasonService,openProjectManager)
        {

        }


        /// <summary>
        /// Loads the point through the base class helper and maps it with the shared mapper;
        /// checkoutType is accepted but not read here, so every checkout type yields the same
        /// model.
        /// </summary>
        public AfPointCheckoutCoreModel GetPointCheckoutProperties(int pointId, CheckoutType checkoutType)
        {
            var afPoint = GetSpecificPointData(pointId);
            return ObjectMapper.GetInstance().Map<AfPointCheckoutCoreModel, AnalogFlag>(afPoint);
        }

    }
}
