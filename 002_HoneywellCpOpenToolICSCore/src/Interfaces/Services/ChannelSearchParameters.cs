/*
 * Holds the one project id filter for channel searches; it is zero unless set.
 */
namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{

    public class ChannelSearchParameters
    {
       
        public int ProjectId { get; set; }
    }
}
