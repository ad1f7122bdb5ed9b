namespace Honeywell.CPOpen.Tool.ICS.Presentation.Resources
{
    /// <summary>
    /// Section titles of the advanced point properties; the screens look the localized text up
    /// by these names.
    /// </summary>
    public static class Strings
    {
        public static string APGeneralTitle
        {
            get { return "General"; }
        }

        public static string APAlarmingTitle
        {
            get { return "Alarming"; }
        }

        public static string APFloatingTitle
        {
            get { return "Floating"; }
        }
    }
}
