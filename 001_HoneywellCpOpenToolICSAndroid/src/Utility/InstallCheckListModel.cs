/*
 * Holds one controller's installation checklist: a bool flag paired with a string for each of the
 * controller, power, network and point-wiring checks.
 */
using System;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    public class InstallCheckListModel
    {
        public int ControllerID { get; set; }
        public bool IsControllerInstalledCorrectly { get; set; }
        public String ControllerInstalledCorrectly { get; set; }
        public bool IsPowerInstalledCorrectly { get; set; }
        public String PowerInstalledCorrectly { get; set; }
        public bool IsNetworkInstalledCorrectly { get; set; }
        public String NetworkInstalledCorrectly { get; set; }
        public bool IsPointWiredCorrectly { get; set; }
        public String PointWiredCorrectly { get; set; }
    }
}
