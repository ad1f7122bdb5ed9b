/*
 * Pairs a controller's common data with its property list, and copies both so that the list and
 * its items are new objects.
 */
using System.Linq;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    public class ControllerEntityModel
    {
        public ControllerEntityCommon ControllertEntityCommonData { get; set; }

        public IList<EntityPropertyModel> ListOfPropertyDetailsModel { get; set; }

        public ControllerEntityModel Copy()
        {
            // Fails if either member is null; each item is copied through EntityPropertyModel.Copy
            // into a fresh List.
            return new ControllerEntityModel
                    {
                        ControllertEntityCommonData = ControllertEntityCommonData.Copy(),
                        ListOfPropertyDetailsModel = ListOfPropertyDetailsModel.Select(x => x.Copy()).ToList()
                    };
        }
    }
}
