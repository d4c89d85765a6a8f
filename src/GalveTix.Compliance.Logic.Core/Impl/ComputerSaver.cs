namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// What the core logic takes of computers: the computer types and statuses that inventory may have.
    /// </summary>
    public static class ComputerSaver
    {
        /// <summary>
        /// The computer types that the full product manages: computers, hosts of virtual machines, virtual machines and cloud instances.
        /// </summary>
        public static readonly int[] s_SupportedComplianceComputerTypes = { 1, 2, 3, 4 };

        /// <summary>
        /// The computer types that the application readiness product manages: computers and virtual machines.
        /// </summary>
        public static readonly int[] s_SupportedComplianceComputerTypesForDAR = { 1, 3 };

        /// <summary>
        /// The statuses that an operator may give a computer: active, ignored and archived.
        /// </summary>
        public static readonly int[] s_SupportedComplianceComputerStatus = { 1, 2, 3 };
    }
}
