namespace Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync
{
    /// <summary>
    /// Changeset as exchanged in archives and with Studio: the items may travel as one JSON
    /// string, and an archive says how many files (this header included) it holds.
    /// </summary>
    public class ChangesetFromStudio : Changeset
    {
        public string ChangesetItemsSerialized { get; set; }

        public int NoOfFiles { get; set; }
    }
}
