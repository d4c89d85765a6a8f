namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The tables of the core part of the compliance database.
    /// </summary>
    public interface ICoreTables
    {
        ContainerImageTable ContainerImage { get; }

        CurrencyRateTable CurrencyRate { get; }

        CurrencyRateSnapshotTable CurrencyRateSnapshot { get; }

        ComplianceSearchTypeTable ComplianceSearchType { get; }
    }
}
