using System.Globalization;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core;

namespace Welrotec.Web.Logic.Services.OracleInstance
{
    /// <summary>
    /// The request that the Oracle option feature-usage API answers.
    /// </summary>
    public partial class OracleInstanceService
    {
        /// <summary>
        /// The request for the feature usage of an option in an instance: the option's feature name, and the
        /// instance's database, host, name, scan date and tenant, with the use the inventory found.
        /// </summary>
        private OracleOptionFeatureUsageApiModel buildModel(int instanceID, int optionSoftwareTitleID, bool usedInInventory)
        {
            // The instance must exist. The option and the computer may be missing.
            Instance instance = DatabaseLayer.Instance.GetByID(instanceID);
            Ensure.NotNull("instance", instance);
            SoftwareTitle option = Session.GetObjectByKey<SoftwareTitle>(optionSoftwareTitleID);
            ComplianceComputer computer = DatabaseLayer.ComplianceComputer.GetByID(instance.ComplianceComputerID);

            return new OracleOptionFeatureUsageApiModel
            {
                FeatureName = option == null ? null : option.FullName,
                InstanceDetails = new InstanceDetails
                {
                    DatabaseName = instance.InstanceName,
                    HostName = computer == null ? null : computer.ComputerName,
                    InstanceName = instance.InstanceName,
                    ScanDate = instance.InventoryDate,
                    TenantUID = CurrentTenantUID,
                    UsedInInventory = usedInInventory
                },
                UiCulture = CultureInfo.CurrentUICulture.Name,
                Culture = CultureInfo.CurrentCulture.Name
            };
        }
    }
}
