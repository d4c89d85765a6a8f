/*
 * Maps one use right of a licence template, tied to its template application by
 * TemplateApplicationID, naming its licence type and purchase program and whether it is primary,
 * recommended or part of a bundle.
 */
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The use rights of a licence template.
    /// </summary>
    public class TemplateUsageRight : DatabaseObject
    {
        [Key]
        public int TemplateUsageRightID { get; set; }

        public int TemplateApplicationID { get; set; }

        public string BundleName { get; set; }

        public bool IsBundle { get; set; }

        public bool IsPrimary { get; set; }

        public string LicenseType { get; set; }

        public int LicenseTypeID { get; set; }

        public string ProductUsageRights { get; set; }

        public string PurchaseProgram { get; set; }

        public int? PurchaseProgramIDNullable { get; set; }

        public bool Recommended { get; set; }

        public string SoftwareAssurance { get; set; }

        public int SoftwareLicensePurchaseTypeID { get; set; }
    }
}
