/*
 * Pairs a point's identity with its list of property models. Copy builds a new model in which the
 * common data and every list element are copied through their own Copy methods.
 */
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using System.Collections.Generic;
using System.Linq;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public  class PointEntityModel
    {
        public PointEntityCommon PointEntityCommonData { get; set; }
        public IList<EntityPropertyModel> ListOfPropertyDetailsModel { get; set; }

        public PointEntityModel Copy()
        {
            PointEntityModel model = new PointEntityModel();
            model.PointEntityCommonData = PointEntityCommonData.Copy();
            // The copy is always a new List, even when the source list is another IList type. A
            // null list or null PointEntityCommonData makes Copy throw.
            model.ListOfPropertyDetailsModel = ListOfPropertyDetailsModel.Select(x => x.Copy()).ToList();
            return model;
        }
    }
}
