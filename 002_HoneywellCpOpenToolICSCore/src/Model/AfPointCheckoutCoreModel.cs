using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Model
{
    /// <summary>
    /// To represent analog float object.
    /// </summary>
    public class AfPointCheckoutCoreModel : PointCheckoutCoreModelBase
    {
        #region Properties

        /// <summary>
        /// This will mostly be live value send by server.
        /// </summary>
        public float DefaultValue { get; set; }

        #endregion
    }
}
