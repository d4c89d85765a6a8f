namespace GalveTix.Compliance.Logic.Core.Impl.Licensing
{
    /// <summary>
    /// The licence type that a licence definition gives and, where the product's licence does not make that type
    /// available, the type that its licences get instead.
    /// </summary>
    public class LicenseFailoverResult
    {
        public int? OriginalLicenseTypeId { get; set; }

        public int? FailoverLicenseTypeId { get; set; }

        public bool HasFailover
        {
            get { return FailoverLicenseTypeId.HasValue && FailoverLicenseTypeId != OriginalLicenseTypeId; }
        }
    }
}
