namespace GalveTix.Compliance.Common
{
    /// <summary>
    /// Keys of the licensing rules.
    /// </summary>
    public static class LicensingKeys
    {
        /// <summary>
        /// Where a licence may be used: on physical machines, virtual machines or their hosts.
        /// </summary>
        public enum LicenseLocationOption
        {
            PhysicalOnly = 1,

            VM,

            Host,

            HostOs,

            LimitedVirtualMachines
        }

        /// <summary>
        /// The kinds of licence key.
        /// </summary>
        public enum SoftwareLicenseKeyType
        {
            UnknownProvider = 1,

            Activation
        }
    }
}
