/*
 * Loads, updates and maps payment schedules between the web edit models and the compliance
 * database objects, using a merge-based concurrency strategy supplied to the base class. Reads go
 * through LoadCore, which queries a read model and maps it with MapToModel, converting stored
 * dates to the operator time zone. UpdateCore runs inside one session transaction: it reloads the
 * stored schedule, converts dates back to the server time zone, merges, then saves installment,
 * asset and license changes before updating the schedule row and committing. The system settings
 * service is shared state used for every time-zone conversion and default currency rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.API;
using Welrotec.Web.Core.Persistence;
using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.PaymentSchedules;
using Welrotec.Web.Logic.Services.SystemSettings;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Persistence strategy for PaymentScheduleEditModel; concurrency is handled by merging rather
    /// than by rejecting stale edits outright.
    /// </summary>
    public class PaymentSchedulePersistenceStrategy : PersistenceStrategyBase<PaymentScheduleEditModel>
    {
        private static readonly ILogger m_Log = LogManager.GetLogger<PaymentSchedulePersistenceStrategy>();

        /// <summary>
        /// Supplies time-zone conversions and the default currency rate used whenever a currency
        /// value arrives without a rate.
        /// </summary>
        private ISystemSettingsService m_systemSettings;

        /// <summary>
        /// The base class receives the database layer and a merge strategy, which UpdateCore later
        /// uses through this.Concurrency.
        /// </summary>
        public PaymentSchedulePersistenceStrategy(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService systemSettings)
            : base(databaseLayer, new MergeConcurrencyStrategy<PaymentScheduleEditModel>())
        {
            Ensure.ArgumentNotNull("system settings", systemSettings);
            m_systemSettings = systemSettings;
        }

        /// <summary>
        /// The type argument is ignored; every call returns a blank model with default values.
        /// </summary>
        protected override PaymentScheduleEditModel LoadEmptyCore(int? type)
        {
            return new PaymentScheduleEditModel();
        }

        /// <summary>
        /// AsEnumerable ends the query part, so filtering by id runs in the query but MapToModel
        /// runs in memory, where it can call the settings service. Returns null when no schedule
        /// has the given key.
        /// </summary>
        protected override PaymentScheduleEditModel LoadCore(int key)
        {
            return (from m in this.Session.Query<PaymentScheduleInfoModel>().Where(m => m.PaymentScheduleId == key).AsEnumerable()
                    select MapToModel(m)).FirstOrDefault();
        }

        protected override void CreateCore(PaymentScheduleEditModel model)
        {
            return;
        }

        protected override void UpdateCore(int key, PaymentScheduleEditModel updatedModel)
        {
            // The whole update, including the installment, asset and license saves, shares this
            // transaction; an exception before the explicit commit leaves it uncommitted.
            using (var transaction = this.Session.DoTransaction())
            {
                // Loads the current stored state through the public Load path, so the result is
                // already mapped and converted to the operator time zone, like the incoming model.
                var model = this.Load(key);
                if (model == null)
                {
                    var err = "No payment schedule exists for key " + key;
                    throw new InvalidOperationException(err);
                }

                // The freshly loaded copy is detached from the session so that only updatedModel
                // is tracked when Session.Update runs below.
                Session.UnregisterObject(model);
                // Fills in the system default currency rate when the buyout cost has no rate of
                // its own.
                updatedModel.BuyoutCost.SetRateIDWithDefault(this.m_systemSettings.GetDefaultCurrencyRateThunk());
                // Only CreationDate is converted; this reverses the operator-time-zone conversion
                // that MapToModel applied when the model was loaded.
                ConvertEditModelToServerTimezone(updatedModel);
                List<Core.Persistence.ConcurrencyConflict> conflicts;
                // On success the merged values live in updatedModel; any conflict ends the update
                // with an exception instead.
                if (this.Concurrency.TryMerge(updatedModel, updatedModel, model, out conflicts))
                {
                    // The stored id is copied first because the three save helpers below link
                    // their rows to it.
                    updatedModel.PaymentScheduleId = model.PaymentScheduleId;
                    // Must run before Session.Update, since SaveInstallments recomputes
                    // model.EndDate and that value is only persisted by the update that follows.
                    SaveInstallments(updatedModel);
                    SaveRelatedAssets(updatedModel);
                    SaveRelatedLicenses(updatedModel);
                    // DateTime.Now is local server time and is not converted, unlike CreationDate.
                    updatedModel.LastUpdatedDate = DateTime.Now;
                    Session.Update(updatedModel);
                    ((DevExpress.Xpo.Session)Session).ExplicitCommitTransaction();
                }
                else
                {
                    throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
                }
            }
        }

        protected override void DeleteCore(int key)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null CreationDate stays null; any other value is converted from local time to the
        /// server time zone.
        /// </summary>
        private void ConvertEditModelToServerTimezone(PaymentScheduleEditModel editModel)
        {
            editModel.CreationDate = editModel.CreationDate == null ? (DateTime?)null : m_systemSettings.ConvertToServerTimeZoneFromLocal((DateTime)editModel.CreationDate);
        }

        /// <summary>
        /// Translates the read model into the edit model, renaming fields on the way: Comment
        /// becomes Notes, IncludeNewAssetsAndLicenses becomes IsAutoLinked, category and term IDs
        /// become Metric and TimingOfPayment. Creation and update dates are shifted into the
        /// operator time zone, and the buyout amount is paired with its rate ID in a CurrencyModel.
        /// </summary>
        PaymentScheduleEditModel MapToModel(PaymentScheduleInfoModel paymentScheduleInfo)
        {
            return new PaymentScheduleEditModel
            {
                PaymentScheduleId = paymentScheduleInfo.PaymentScheduleId,
                PaymentScheduleTypeId = paymentScheduleInfo.PaymentScheduleTypeID,
                ContractId = paymentScheduleInfo.ContractId,
                PaymentScheduleName = paymentScheduleInfo.PaymentScheduleName,
                IsAutoLinked = paymentScheduleInfo.IncludeNewAssetsAndLicenses,
                Notes = paymentScheduleInfo.Comment,
                LastUpdatedBy = paymentScheduleInfo.UpdatedUser,
                CreatedBy = paymentScheduleInfo.CreationUser,
                CreationDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(paymentScheduleInfo.CreationDate),
                LastUpdatedDate = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(paymentScheduleInfo.UpdatedDate),
                LeaseNumber = paymentScheduleInfo.LeaseNumber,
                LeaseTerminationDate = paymentScheduleInfo.LeaseTerminationDate,
                LeaseTerminationReason = paymentScheduleInfo.LeaseTerminationReason,
                Metric = paymentScheduleInfo.PaymentScheduleCategoryID,
                TimingOfPayment = paymentScheduleInfo.PaymentScheduleTermID,
                ContractName = paymentScheduleInfo.ContractName,
                ContractType = paymentScheduleInfo.ContractTypeID,
                StartDate = paymentScheduleInfo.StartDate,
                EndDate = paymentScheduleInfo.EndDate,
                PeriodTypeID = paymentScheduleInfo.PeriodTypeID,
                BuyoutCost = new CurrencyModel(paymentScheduleInfo.BuyoutCost, paymentScheduleInfo.BuyoutCostRateID)
            };
        }

        /// <summary>
        /// Builds a new PaymentSchedule from the create form; both user fields take the current
        /// identity's name and both dates take the current local time. Metric, timing of payment
        /// and frequency fall back to 0 when the form left them empty.
        /// </summary>
        public PaymentSchedule MapFromCreateModel(CreatePaymentScheduleModel model)
        {
            return new PaymentSchedule
            {
                PaymentScheduleTypeID = model.PaymentScheduleTypeId,
                ContractID = model.ContractId,
                Description = model.PaymentScheduleName,
                IncludeNewAssetsAndLicenses = model.IsLinked,
                UpdatedUser = ComplianceIdentity.UserName,
                CreationUser = ComplianceIdentity.UserName,
                CreationDate = DateTime.Now,
                UpdatedDate = DateTime.Now,
                PaymentScheduleCategoryID = model.Metric.GetValueOrDefault(),
                PaymentScheduleTermID = model.TimingOfPayment.GetValueOrDefault(),
                PeriodTypeID = model.Frequency.GetValueOrDefault(),
                Comment = model.Notes,
                StartDate = model.StartDate
            };
        }

        /// <summary>
        /// Converts one installment into a PaymentScheduleDetail tagged with the given modify
        /// state, so SaveAll knows whether to insert, update or delete it.
        /// </summary>
        PaymentScheduleDetail MapToPaymentScheduleDetail(PaymentScheduleInstallmentModel model,
                                                         DatabaseObject.ModifyStates state)
        {
            // A missing Quantity is stored as 0, whereas payment and due dates stay nullable.
            var target = new PaymentScheduleDetail
            {
                PaymentScheduleDetailID = model.InstallmentId,
                PaymentScheduleID = model.PaymentScheduleID,
                PaymentScheduleDetailPaymentStatusID = model.InstallmentStatus,
                PeriodCovered = model.Installment,
                PeriodStartDate = model.PeriodStartDate,
                PeriodEndDate = model.PeriodEndDate,
                Obligated = model.Obligated,
                Notes = model.InstallmentNotes,
                Quantity = model.Quantity.GetValueOrDefault(),
                PeriodCoveredResourceName = model.InstallmentResourceName,
                PeriodCoveredResourceParameters = model.InstallmentResourceParameters
            };

            target.PaymentDateNullable = model.PaymentDate;
            target.DueDateNullable = model.DueDate;

            // Each of the five amount/rate pairs is copied with the same helper; the last argument
            // supplies the system default rate for a pair that arrives without a rate ID.
            CurrencyModel.TransferCurrencyValues(
                getAmount: () => model.ActualAmountValue,
                getRate: () => model.ActualAmountRateID,
                setAmount: v => target.ActualAmountNullable = v,
                setRate: r => target.ActualAmountRateIDNullable = r,
                getDefaultRate: m_systemSettings.GetDefaultCurrencyRateThunk());

            CurrencyModel.TransferCurrencyValues(
                getAmount: () => model.BudgetedAmountValue,
                getRate: () => model.BudgetedAmountRateID,
                setAmount: v => target.BudgetedAmountNullable = v,
                setRate: r => target.BudgetedAmountRateIDNullable = r,
                getDefaultRate: m_systemSettings.GetDefaultCurrencyRateThunk());

            CurrencyModel.TransferCurrencyValues(
                getAmount: () => model.EstimatedAmountValue,
                getRate: () => model.EstimatedAmountRateID,
                setAmount: v => target.EstimatedAmountNullable = v,
                setRate: r => target.EstimatedAmountRateIDNullable = r,
                getDefaultRate: m_systemSettings.GetDefaultCurrencyRateThunk());

            CurrencyModel.TransferCurrencyValues(
                getAmount: () => model.UnitPriceValue,
                getRate: () => model.UnitPriceRateID,
                setAmount: v => target.UnitPriceNullable = v,
                setRate: r => target.UnitPriceRateIDNullable = r,
                getDefaultRate: m_systemSettings.GetDefaultCurrencyRateThunk());

            CurrencyModel.TransferCurrencyValues(
                getAmount: () => model.SoftwareAssuranceUnitPriceValue,
                getRate: () => model.SoftwareAssuranceUnitPriceRateID,
                setAmount: v => target.SoftwareAssuranceUnitPriceNullable = v,
                setRate: r => target.SoftwareAssuranceUnitPriceRateIDNullable = r,
                getDefaultRate: m_systemSettings.GetDefaultCurrencyRateThunk());

            // The state is set last, after all values are copied onto the new object.
            target.ModifyState = state;
            return target;
        }

        /// <summary>
        /// Persists only the changed installments and then refreshes the schedule's end date from
        /// the saved data.
        /// </summary>
        void SaveInstallments(PaymentScheduleEditModel model)
        {

            // With no installment changes the method returns early and EndDate is left as it came
            // in.
            if (!model.Installments.HasChanges())
                return; // no changes

            var edited = new PaymentScheduleDetailCollection();

            // The base helper walks the change-tracked installments, keys them by InstallmentId,
            // and adds one mapped detail per change, with its modify state, to the edited
            // collection.
            this.MapChangesToPersistentCollection(
                model.Installments,
                m => m.InstallmentId,
                MapToPaymentScheduleDetail,
                edited);

            m_Log.Debug("Saving {0} installment updates", edited.Count);

            this.DatabaseLayer.PaymentScheduleDetail.SaveAll(edited);

            // Runs after SaveAll so the query sees the new rows: EndDate becomes the latest
            // InstallmentPeriodEndDate for this schedule. For example, periods ending on the 31st
            // of March and the 30th of June give the 30th of June; with no installments
            // FirstOrDefault yields the default value.
            model.EndDate = Session.Query<PaymentScheduleInstallmentEditModel>().Where(i => i.PaymentScheduleID == model.PaymentScheduleId).OrderByDescending(i => i.InstallmentPeriodEndDate).Select(i => i.InstallmentPeriodEndDate).FirstOrDefault();
        }

        /// <summary>
        /// Turns added and removed license links into insert and delete rows keyed by license
        /// contract ID and this schedule's ID, then saves them in one call.
        /// </summary>
        private void SaveRelatedLicenses(PaymentScheduleEditModel model)
        {
            if (model.Licenses.HasChanges() == false)
                return; //no change

            SoftwareLicenseContractPaymentScheduleCollection licenseCollection = new SoftwareLicenseContractPaymentScheduleCollection();

            foreach (var license in model.Licenses.Added)
            {
                SoftwareLicenseContractPaymentSchedule paymentLicense = new SoftwareLicenseContractPaymentSchedule();
                paymentLicense.ModifyState = DatabaseObject.ModifyStates.Added;
                paymentLicense.SoftwareLicenseContractID = license;
                paymentLicense.PaymentScheduleID = model.PaymentScheduleId;
                licenseCollection.Add(paymentLicense);
            }

            foreach (var license in model.Licenses.Removed)
            {
                SoftwareLicenseContractPaymentSchedule paymentLicense = new SoftwareLicenseContractPaymentSchedule();
                paymentLicense.ModifyState = DatabaseObject.ModifyStates.Deleted;
                paymentLicense.SoftwareLicenseContractID = license;
                paymentLicense.PaymentScheduleID = model.PaymentScheduleId;
                licenseCollection.Add(paymentLicense);
            }

            this.DatabaseLayer.SoftwareLicenseContractPaymentSchedule.SaveAll(licenseCollection);
        }

        /// <summary>
        /// Saves asset link changes, turning re-added assets that are already linked into updates
        /// of the existing row.
        /// </summary>
        private void SaveRelatedAssets(PaymentScheduleEditModel model)
        {
            if (model.Assets.HasChanges() == false)
                return; //no change

            // Existing links are read once up front so each added asset can be matched without
            // another query.
            var existingAssets = this.DatabaseLayer.AssetContractPaymentSchedule.GetAllByPaymentScheduleID(model.PaymentScheduleId);
            var assetCollection = new AssetContractPaymentScheduleCollection();

            foreach (var paymentAsset in model.Assets.Added)
            {
                // SingleOrDefault throws if more than one stored link matches the same asset
                // contract and schedule.
                var existingAsset = existingAssets.SingleOrDefault(m => m.AssetContractID == paymentAsset.AssetContractId && m.PaymentScheduleID == model.PaymentScheduleId);
                // A matching link's row ID is reused; 0 means no link exists. For example, asset
                // contract 7 already linked by row 42 becomes an Updated entry with ID 42, while
                // an unmatched asset stays Added with ID 0.
                int assetTypeId = existingAsset != null ? existingAsset.AssetContractPaymentScheduleID : 0;
                var paymentAssetModifyStatus = GalveTix.Database.API.DatabaseObject.ModifyStates.Added;
                if (assetTypeId != 0)
                {
                    paymentAssetModifyStatus = GalveTix.Database.API.DatabaseObject.ModifyStates.Updated;
                    paymentAsset.AssetContractPaymentScheduleId = assetTypeId;

                    // When dates are not modified, paymentAsset.CoverageStartDate value will have default value, so using the values from its AssetContractPaymentSchedule in this case.
                    if (!paymentAsset.IsDatesModified)
                    {
                        paymentAsset.CoverageStartDate = existingAsset.ActiveStartDate;
                        paymentAsset.CoverageEndDate = existingAsset.ActiveEndDateNullable;
                    }
                }

                AssetContractPaymentSchedule paymentAssetContract = MapToAssetContractPaymentSchedule(paymentAsset, paymentAssetModifyStatus, model.PaymentScheduleId);
                assetCollection.Add(paymentAssetContract);
            }

            // Removed assets are mapped as deletions using whatever IDs and dates they carry.
            foreach (var asset in model.Assets.Removed)
            {
                var paymentAssetModifyStatus = GalveTix.Database.API.DatabaseObject.ModifyStates.Deleted;
                AssetContractPaymentSchedule paymentAssetContract = MapToAssetContractPaymentSchedule(asset, paymentAssetModifyStatus, model.PaymentScheduleId);
                assetCollection.Add(paymentAssetContract);
            }

            // Edited assets are mapped as updates with their own row IDs.
            foreach (var asset in model.Assets.Updated)
            {
                var paymentAssetModifyStatus = GalveTix.Database.API.DatabaseObject.ModifyStates.Updated;
                AssetContractPaymentSchedule paymentAssetContract = MapToAssetContractPaymentSchedule(asset, paymentAssetModifyStatus, model.PaymentScheduleId);
                assetCollection.Add(paymentAssetContract);
            }

            m_Log.Debug("Saving {0} installment updates", assetCollection.Count);

            // All added, removed and updated asset links go to the database in one SaveAll call.
            this.DatabaseLayer.AssetContractPaymentSchedule.SaveAll(assetCollection);
        }

        /// <summary>
        /// Builds one asset link row with the given state, always attaching it to the supplied
        /// schedule ID rather than any ID on the model.
        /// </summary>
        private AssetContractPaymentSchedule MapToAssetContractPaymentSchedule(PaymentScheduleAssetEditModel model, GalveTix.Database.API.DatabaseObject.ModifyStates state, int paymentScheduleId)
        {
            var target = new AssetContractPaymentSchedule();

            target.AssetContractPaymentScheduleID = model.AssetContractPaymentScheduleId;
            target.AssetContractID = model.AssetContractId;
            // When no coverage start date was given, the start becomes today's date (time dropped)
            // in the operator time zone; the end date may stay null.
            target.ActiveStartDate = (model.CoverageStartDate.HasValue) ? (DateTime)model.CoverageStartDate : m_systemSettings.ConvertToOperatorTimeZoneFromLocal(DateTime.Now).Date;
            target.ActiveEndDateNullable = model.CoverageEndDate;
            target.PaymentScheduleID = paymentScheduleId;

            target.ModifyState = state;

            return target;
        }
    }
}
