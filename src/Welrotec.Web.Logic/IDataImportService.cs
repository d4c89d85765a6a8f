/*
 * Declares the import service contract and the upload kinds it accepts for one-off inventory
 * files. Each Import method reads from an open Stream the caller passes, along with a file name or
 * extension. The one-off inventory methods ImportInventoryOneOff, CreateWorkingDirectory,
 * CopyEmptyTemplateToDisk and StartOneOffInventoryBatchProcess each take a Guid.
 * TestEnterpriseGroupsImport returns a Guid of the same type that GetTestImportTaskStatus and
 * GetTestImportTaskResult take as messageID.
 */
using Welrotec.Web.Data.ViewModels.DataFeeds;
using Welrotec.Web.Logic.Services;
using GalveTix.Compliance.Common;
using System;
using System.IO;

namespace Welrotec.Web.Logic
{
    #region PO Import status

    /// <summary>
    /// Every member has an explicit value, so the numbers stay fixed if members are reordered; an
    /// integer outside 1 to 12 casts to an unnamed value.
    /// </summary>
    public enum InventoryOneOffUploadType
    {
        Computer = 1,
        AccessEvidence = 2,
        InstallerEvidence = 3,
        FileEvidence = 4,
        WmiEvidence = 5,
        RemoteAccessFile = 6,
        RemoteAccessInstaller = 7,
        Oracle = 8,
        VMPool = 9,        
        Cluster = 10,
        ClusterGroup = 11,
        ClusterHostAffinityRule = 12
    }

    #endregion

    /// <summary>
    /// Lists IDisposable directly as well as inheriting it through ILogicService, so
    /// implementations are disposed like the other logic services.
    /// </summary>
    public interface IDataImportService : ILogicService, IDisposable
    {
        void ImportPurchaseOrders(Stream fileStream, string fileName, PurchaseOrderFormatType purchaseOrderFormatType = PurchaseOrderFormatType.PurchaseOrderFormatOptionalFields);
        void ImportEnterpriseGroups(Stream fileStream, string fileName, int groupTypeID);
        void ImportUserAssignment(Stream fileStream, string fileName);
        void ImportInventoryOneOff(Stream fileStream, string fileExtension, Guid guid, InventoryOneOffUploadType uploadType);
        BaselineImportResult ImportMicrosoftLicenseStatement(Stream fileStream, string fileName, bool autoProcessAndAccept);
        void StartOneOffInventoryBatchProcess(Guid guid, string uploadName);
        Guid TestEnterpriseGroupsImport();
        string GetFileExtensionFromType(InventoryOneOffImportModel model);
        int GetTestImportTaskStatus(Guid messageID);
        ComplianceCommonResult GetTestImportTaskResult(Guid messageID);
        Boolean SaveUploadConnection(InventoryOneOffImportModel model);
        string CreateWorkingDirectory(Guid guid, Boolean isOneOffInventoryUpload = false);
        void CopyEmptyTemplateToDisk(Guid guid, string fileExtension);
        void ActivityCompletedInventoryOneOffFiles(string connectionName, Guid connectionExID);
    }
}
