/*
 * Computes a controller's checkout percentages and lists each controller with its data point ids.
 * RecalcCheckoutPercentage picks a source of status ids by checkout type: visible data points, or
 * the SOOs of the controller's plants. Either source is read from the repositories or cast from
 * the caller's externalSource. CalculatePercentage then reduces the ids to a whole percentage.
 * Every repository read is preceded by NewQuery.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Honeywell.CpOpen.Tool.ICS.Core;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CpOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Services
{
    public partial class ControllerService : IOverviewControllerService
    {
        /// <summary>
        /// Sets the controller's percentage for the checkout type on the model; the model is not
        /// saved. Point (Final) and wiring percentages count the controller's visible data points,
        /// functional ones the SOOs of its plants. Not-required items leave the base, and the
        /// result is floor(passed / base * 100), or 0 for an empty base, as on the overview.
        /// externalSource, when given, replaces the database read: DataPointCoreModel items for
        /// point and wiring, SOOCoreModel items for functional checkout.
        /// </summary>
        public bool RecalcCheckoutPercentage(ControllerCoreModel model, CheckoutType checkoutType, IEnumerable<object> externalSource = null)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (checkoutType == CheckoutType.Point || checkoutType == CheckoutType.Final)
            {
                model.PointCheckoutPercentage = CalculatePercentage(GetVisibleDataPoints(model.Id, externalSource).Select(dp => dp.PointStatusId));
            }
            else if (checkoutType == CheckoutType.Wiring)
            {
                model.WiringCheckoutPercentage = CalculatePercentage(GetVisibleDataPoints(model.Id, externalSource).Select(dp => dp.WiringStatusId));
            }
            else if (checkoutType == CheckoutType.Functional || checkoutType == CheckoutType.FunctionalCheckout)
            {
                model.FunctionalCheckoutPercentage = CalculatePercentage(GetSOOs(model.Id, externalSource).Select(soo => soo.CheckoutStatus));
            }
            else
            {
                // None, FieldCheckout, EventEnrollment, Install and combined flags such as
                // Point|Wiring (3) all end here, since no branch tests bits.
                throw new ArgumentException($"{Enum.GetName(typeof(CheckoutType), checkoutType)} checkout type is not supported by this entity");
            }

            // True whenever nothing threw; saving the model is left to the caller.
            return true;
        }

        /// <summary>
        /// Every controller with the data points it owns, for in-memory queries.
        /// </summary>
        public IQueryable<ControllerDataPoints> GetAllIQueryable()
        {
            Repository.NewQuery();
            // Controllers are listed at once, but each DataPoints sequence is an iterator that
            // queries when enumerated, and again on each enumeration.
            return Repository.ToList()
                .Select(c => new ControllerDataPoints { Id = c.Id, DataPoints = GetDataPointReferences(c.Id) })
                .AsQueryable();
        }

        private IEnumerable<DataPointReference> GetDataPointReferences(int controllerId)
        {
            // This runs when enumeration starts, not when GetAllIQueryable builds the list.
            _dataPointRepository.NewQuery();
            foreach (var dataPoint in _dataPointRepository.Where(dp => dp.ControllerId == controllerId).ToList())
            {
                yield return new DataPointReference { Id = dataPoint.Id };
            }
        }

        private static int CalculatePercentage(IEnumerable<int> statuses)
        {
            var statusList = statuses.ToList();
            // For statuses 1,1,2,5, the 5 (NotRequired) leaves the base, so total is 3 and passed
            // is 2. That gives floor(2/3*100) = 66.
            int total = statusList.Count(s => s != (int)PointCheckoutStatus.NotRequired);
            // An empty list, or one that is all NotRequired, gives 0 rather than a division by
            // zero.
            if (total <= 0)
            {
                return 0;
            }
            // The double cast avoids integer division, which would give 0 for any partial pass.
            return (int)Math.Floor(statusList.Count(s => s == (int)PointCheckoutStatus.Passed) / (double)total * 100);
        }

        private IEnumerable<DataPointCoreModel> GetVisibleDataPoints(int controllerId, IEnumerable<object> externalSource)
        {
            IEnumerable<DataPointCoreModel> dataPoints;
            if (externalSource != null)
            {
                // Cast is lazy, so the ToList below throws InvalidCastException for any item that
                // is not a DataPointCoreModel.
                dataPoints = externalSource.Cast<DataPointCoreModel>();
            }
            else
            {
                _dataPointRepository.NewQuery();
                dataPoints = ObjectMapper.GetInstance().Map<DataPointCoreModel, DataPoint>(
                    _dataPointRepository.Where(dp => dp.ControllerId == controllerId).ToList());
            }
            // Only points marked visible with a type in UtilitySets.VisiblePointTypes count,
            // including those that come from externalSource.
            return dataPoints.Where(dp => dp.IsVisible && UtilitySets.VisiblePointTypes.Contains((DbPointType)dp.PointTypeId)).ToList();
        }

        private IEnumerable<SOOCoreModel> GetSOOs(int controllerId, IEnumerable<object> externalSource)
        {
            if (externalSource != null)
            {
                return externalSource.Cast<SOOCoreModel>().ToList();
            }

            _plantRepository.NewQuery();
            // A controller without plants gives no ids, so no SOO query runs and the percentage is
            // 0.
            var plantIds = _plantRepository.Where(p => p.ControllerId == controllerId).Select(p => p.Id).ToList();
            var soos = new List<SOO>();
            // Each batch from SplitList is a separate query, and its rows are appended.
            foreach (var chunk in SplitList(plantIds))
            {
                _sooRepository.NewQuery();
                soos.AddRange(_sooRepository.Where(s => chunk.Contains(s.PlantId)).ToList());
            }
            return ObjectMapper.GetInstance().Map<SOOCoreModel, SOO>(soos).ToList();
        }
    }
}
