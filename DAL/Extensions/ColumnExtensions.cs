using System;
using System.Globalization;
using SQLite;

namespace Honeywell.CPOpen.Tool.ICS.DAL.Extensions
{
    public static class ColumnExtensions
    {
        /// <summary>
        /// The column's value in the entity as culture-independent text; null stays null.
        /// </summary>
        public static string GetValueAsText(this TableMapping.Column column, object entity)
        {
            object value = column.GetValue(entity);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
