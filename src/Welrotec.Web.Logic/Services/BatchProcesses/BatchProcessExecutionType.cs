/*
 * Numbers the batch process kinds with explicit values that are not contiguous, so each member's
 * integer stays fixed when members move and code must not assume a range.
 */
namespace Welrotec.Web.Logic.Services.BatchProcesses
{
    public enum BatchProcessExecutionType
    {
        LicenseReconcile = 1,
        PurchaseOrderLineImport = 2,
        EnterpriseGroupImport = 3,
        UserAssignmentImport = 4,
        InventoryImport = 5,
        EntitlementRecommendationsRecalculation = 7,
        BusinessAdapterImport = 9,
        ServiceNowExport = 15,
        IBMPassportAdvantageImport = 17,
        DataWarehouseRightsRefresh = 18,
        InventoryImportSpreadsheet = 32,
        BaselineImportProcessing = 36,
        FNMSDashboardUpdate = 39,
        GenerateOracleLmsarchive = 41,
        CSAExport = 44,
    }
}
