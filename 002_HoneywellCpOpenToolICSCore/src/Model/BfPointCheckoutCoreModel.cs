using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    /// <summary>
    /// Its default value is held as an integer rather than a float.
    /// </summary>
    public class BfPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
        #region Properties

        /// <summary>
        /// This will mostly be live value send by server.
        /// </summary>
        public int DefaultValue { get; set; }

        #endregion
    }
}
