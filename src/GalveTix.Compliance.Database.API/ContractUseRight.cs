using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The use rights that a contract grants to the licences that inherit them.
    /// </summary>
    public class ContractUseRight : DatabaseObject
    {
        /// <summary>
        /// XPO generates this key on insert, as Key(true) asks.
        /// </summary>
        [Key(true)]
        public int ContractUseRightID { get; set; }

        public int ContractID { get; set; }

        public bool AlwaysInstalled { get; set; }

        public bool ReassignmentTimeLimitAppliesDevice { get; set; }

        public bool ReassignmentTimeLimitAppliesUser { get; set; }

        public int ReassignmentTimeLimitDevice { get; set; }

        public int ReassignmentTimeLimitUser { get; set; }

        public bool LicenseMobilityApplies { get; set; }

        public int NumberOfProcessorsPerOSE { get; set; }

        public int TotalNumberOfCoresPerVMPerLicense { get; set; }

        public int NumberOfCoresPerSocket { get; set; }

        public bool ThirdPartyAccessAllowed { get; set; }

        public int MinimumNumberOfProcessors { get; set; }

        public bool AllowIBMPVUSubCapacityFromNonILMT { get; set; }

        public int MinimumNumberOfLicensesPerVM { get; set; }

        public int VirtualApplicationAccessMaximumUsagePeriodDevice
        {
            // An empty value reads as 0, the same as a stored 0;
            // IsVirtualApplicationAccessMaximumUsagePeriodDeviceNull tells the two apart.
            get { return VirtualApplicationAccessMaximumUsagePeriodDeviceNullable.GetValueOrDefault(); }
            set { VirtualApplicationAccessMaximumUsagePeriodDeviceNullable = value; }
        }

        public int? VirtualApplicationAccessMaximumUsagePeriodDeviceNullable { get; set; }

        public bool IsVirtualApplicationAccessMaximumUsagePeriodDeviceNull
        {
            get { return VirtualApplicationAccessMaximumUsagePeriodDeviceNullable == null; }
            // True empties the value and false is ignored, so a value comes back only through the
            // plain setter, for example by setting 30.
            set
            {
                if (value)
                {
                    VirtualApplicationAccessMaximumUsagePeriodDeviceNullable = null;
                }
            }
        }

        public int VirtualApplicationAccessMaximumUsagePeriodUser
        {
            // An empty value reads as 0, as for the device period.
            get { return VirtualApplicationAccessMaximumUsagePeriodUserNullable.GetValueOrDefault(); }
            set { VirtualApplicationAccessMaximumUsagePeriodUserNullable = value; }
        }

        public int? VirtualApplicationAccessMaximumUsagePeriodUserNullable { get; set; }

        public bool IsVirtualApplicationAccessMaximumUsagePeriodUserNull
        {
            get { return VirtualApplicationAccessMaximumUsagePeriodUserNullable == null; }
            // Same rule: true empties the value, and false leaves it unchanged.
            set
            {
                if (value)
                {
                    VirtualApplicationAccessMaximumUsagePeriodUserNullable = null;
                }
            }
        }

        public bool AllowExternalRoamingUse
        {
            // An empty value reads as false, just like a stored false.
            get { return AllowExternalRoamingUseNullable.GetValueOrDefault(); }
            set { AllowExternalRoamingUseNullable = value; }
        }

        public bool? AllowExternalRoamingUseNullable { get; set; }

        public bool IsAllowExternalRoamingUseNull
        {
            get { return AllowExternalRoamingUseNullable == null; }
            // True empties the value; false does nothing.
            set
            {
                if (value)
                {
                    AllowExternalRoamingUseNullable = null;
                }
            }
        }

        public int NumberOfAllowedProcessorsPerHost
        {
            // An empty value reads as 0 processors; IsNumberOfAllowedProcessorsPerHostNull tells
            // that apart from a stored 0.
            get { return NumberOfAllowedProcessorsPerHostNullable.GetValueOrDefault(); }
            set { NumberOfAllowedProcessorsPerHostNullable = value; }
        }

        public int? NumberOfAllowedProcessorsPerHostNullable { get; set; }

        public bool IsNumberOfAllowedProcessorsPerHostNull
        {
            get { return NumberOfAllowedProcessorsPerHostNullable == null; }
            // True empties the value; false does nothing.
            set
            {
                if (value)
                {
                    NumberOfAllowedProcessorsPerHostNullable = null;
                }
            }
        }
    }
}
