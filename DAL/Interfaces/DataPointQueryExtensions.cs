using Honeywell.CpOpen.Tool.ICS.DAL.Models;

namespace Honeywell.CPOpen.Tool.ICS.DAL.Interfaces
{
    public static class DataPointQueryExtensions
    {
        /// <summary>
        /// Narrows the query to points whose name contains the text, ignoring case; empty text
        /// leaves the query as it is.
        /// </summary>
        public static IRepository<DataPoint> FilterTextQuery(this IRepository<DataPoint> query, string filterText)
        {
            if (string.IsNullOrEmpty(filterText))
            {
                return query;
            }

            string text = filterText.ToLower();
            return query.Where(dataPoint => dataPoint.DataPointName.ToLower().Contains(text));
        }
    }
}
