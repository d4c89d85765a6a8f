using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The allocation of a licence to a computer, a user, a database instance or a user's access from a
    /// device, or its exemption; unique by the licence and the one or two things it is allocated to.
    /// Each nullable column stands under two names, as the typed rows of the database API have them:
    /// <c>X</c> reads 0 where <c>XNullable</c> is null.
    /// </summary>
    public class SoftwareLicenseAllocation : DatabaseObject
    {
        public SoftwareLicenseAllocation()
        {
        }

        public SoftwareLicenseAllocation(int softwareLicenseID, int? complianceComputerID, int? complianceUserID, int? databaseInstanceID, int? instanceUserID, int? accessingComputerID, int? accessingUserID)
        {
            SoftwareLicenseID = softwareLicenseID;
            ComplianceComputerIDNullable = complianceComputerID;
            ComplianceUserIDNullable = complianceUserID;
            DatabaseInstanceIDNullable = databaseInstanceID;
            InstanceUserIDNullable = instanceUserID;
            AccessingComputerIDNullable = accessingComputerID;
            AccessingUserIDNullable = accessingUserID;
        }

        [Key(true)]
        public int SoftwareLicenseAllocationID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public int? ComplianceComputerIDNullable { get; set; }

        public int ComplianceComputerID
        {
            get { return ComplianceComputerIDNullable.GetValueOrDefault(); }
            set { ComplianceComputerIDNullable = value; }
        }

        public int? ComplianceUserIDNullable { get; set; }

        public int ComplianceUserID
        {
            get { return ComplianceUserIDNullable.GetValueOrDefault(); }
            set { ComplianceUserIDNullable = value; }
        }

        public int? DatabaseInstanceIDNullable { get; set; }

        public int? InstanceUserIDNullable { get; set; }

        public int? AccessingComputerIDNullable { get; set; }

        public int? AccessingUserIDNullable { get; set; }

        public int AccessingUserID
        {
            get { return AccessingUserIDNullable.GetValueOrDefault(); }
            set { AccessingUserIDNullable = value; }
        }

        public int NumberAllocated { get; set; }

        public int NumberUsed { get; set; }

        public int SoftwareLicenseAllocationStatusID { get; set; }

        public int? SoftwareLicenseAllocationUserTypeIDNullable { get; set; }

        public int SoftwareLicenseAllocationUserTypeID
        {
            get { return SoftwareLicenseAllocationUserTypeIDNullable.GetValueOrDefault(); }
            set { SoftwareLicenseAllocationUserTypeIDNullable = value; }
        }

        public int? SoftwareLicenseExemptionReasonIDNullable { get; set; }

        public int SoftwareLicenseExemptionReasonID
        {
            get { return SoftwareLicenseExemptionReasonIDNullable.GetValueOrDefault(); }
            set { SoftwareLicenseExemptionReasonIDNullable = value; }
        }

        public int? SoftwareLicenseKeyIDNullable { get; set; }

        public int SoftwareLicenseKeyID
        {
            get { return SoftwareLicenseKeyIDNullable.GetValueOrDefault(); }
            set { SoftwareLicenseKeyIDNullable = value; }
        }
    }
}
