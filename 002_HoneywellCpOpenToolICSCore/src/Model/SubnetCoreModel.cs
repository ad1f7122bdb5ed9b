/*
 * Names one subnet and links it to its project through ProjectId.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class SubnetCoreModel :BaseCoreModel
    {
        public string SubnetName { get; set; }
        public int ProjectId { get; set; }
    }
}
