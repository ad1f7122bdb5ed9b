namespace Honeywell.CPOpen.Tool.ICS.Presentation
{
    /// <summary>
    /// A Studio workstation the app can import from or sync with.
    /// </summary>
    public class CPOStudioModel
    {
        public string MachineName { get; set; }

        public string IPAddress { get; set; }
    }
}
