namespace Honeywell.CPOpen.Tool.ICS.DAL.Interfaces
{
    /// <summary>
    /// A record that belongs to one data point.
    /// </summary>
    public interface IDataPoint
    {
        int DataPointId { get; set; }
    }
}
