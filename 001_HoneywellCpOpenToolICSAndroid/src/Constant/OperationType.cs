namespace Honeywell.CPOpen.Tool.ICS.Core.Constant
{
    /// <summary>
    /// What the import source screen does with the chosen source; it travels as an int extra.
    /// </summary>
    public enum OperationType
    {
        Import = 1,
        Sync = 2,
        ImportBinaries = 3
    }
}
