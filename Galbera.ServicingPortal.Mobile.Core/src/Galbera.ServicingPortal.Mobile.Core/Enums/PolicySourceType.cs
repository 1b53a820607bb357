namespace Galbera.ServicingPortal.Mobile.Core.Enums
{
    /// <summary>
    /// PolicySourceType;
    /// Providing the list of available policy source types.
    /// </summary>
    public static class PolicySourceType
    {
        public const string AutoPilot = "AutoPilot";
        /// <summary>
        /// The member name and value differ; comparisons must use the value "PolicyCenter".
        /// </summary>
        public const string GuideWire = "PolicyCenter";
        public const string PolicyOne = "PolicyOne";
    }
}
