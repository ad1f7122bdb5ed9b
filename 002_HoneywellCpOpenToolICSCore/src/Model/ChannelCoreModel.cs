/*
 * Describes one channel by name and number and links it to its controller and project through the
 * integer ControllerId and ProjectId.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Model;

namespace Honeywell.CpOpen.Tool.ICS.Core.Model
{
    public class ChannelCoreModel : BaseCoreModel
    {
        public string ChannelName { get; set; }
        public int ControllerId { get; set; }
        public int ProjectId { get; set; }
        public int ChannelNumber { get; set; }
    }
}
