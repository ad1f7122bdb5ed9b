/*
 * Declares the change-tracking service on the shared IService base with one filtered query, plus
 * DataBindingType, which separates data points from parameter points.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public enum DataBindingType
    {
        DataPoint,
        ParameterPoint
    }

    public interface IChangeTrackingService : IService<ChangeTrackingCoreModel>
    {
        IEnumerable<ChangeTrackingCoreModel> GetFiltered(ChangeTrackingSearchParameters filter);
    }
}
