namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The tables of the licensing part of the compliance database.
    /// </summary>
    public interface ILicensingTables
    {
        SoftwareLicenseProductTable SoftwareLicenseProduct { get; }

        EntitlementTransactionOtherCandidateTable EntitlementTransactionOtherCandidate { get; }
    }
}
