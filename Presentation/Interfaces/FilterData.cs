namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// One value of a filter group; the Id -1 marks the select-all / deselect row.
    /// </summary>
    public class FilterData
    {
        public FilterData(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }
    }
}
