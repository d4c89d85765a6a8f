/*
 * Creates, loads and edits payment schedules and their installments, licenses and assets, reading
 * and writing through the shared Session of LogicServiceBase and the two persistence strategies. A
 * new schedule starts with SetupCreatePaymentScheduleModel, which fills defaults from the
 * contract. CreatePaymentSchedule then applies the enterprise-agreement rules, generates every
 * installment period in memory and saves the schedule before the installments, because the
 * installments need its ID. The installment, license and asset list methods take a ListChanges of
 * unsaved grid edits and hand them to database table functions, so the lists the user sees include
 * edits not yet saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels.PaymentSchedules;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services.Contracts;
using Welrotec.Web.Logic.Services.SystemSettings;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.PaymentSchedules
{
    public class PaymentSchedulesService : LogicServiceBase<IPaymentSchedulesService>, IPaymentSchedulesService
    {
        /// <summary>
        /// Dependencies are assigned only in the constructor and not reassigned anywhere in this
        /// class.
        /// </summary>
        ISystemSettingsService m_systemSettings;
        IContractService m_contract;
        PaymentSchedulePersistenceStrategy m_persistenceStrategy;
        InstallmentPersistenceStrategy m_installmentPersistenceStrategy;
        IStaticValueRangeLookupStrategy m_staticLookup;

        public PaymentSchedulesService(IComplianceDatabaseLayer databaseLayer,
            ISystemSettingsService systemSettings,
            IContractService contract,
            PaymentSchedulePersistenceStrategy paymentSchedulePersistence, 
            InstallmentPersistenceStrategy installmentPersistence,
            IStaticValueRangeLookupStrategy staticLookup)
            : base(databaseLayer)
        {
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);
            Ensure.ArgumentNotNull("contract", contract);
            Ensure.ArgumentNotNull("paymentSchedulePersistence", paymentSchedulePersistence);
            Ensure.ArgumentNotNull("installmentPersistence", installmentPersistence);
            Ensure.ArgumentNotNull("staticLookup", staticLookup);

            m_contract = contract;
            m_systemSettings = systemSettings;
            m_persistenceStrategy = paymentSchedulePersistence;
            m_installmentPersistenceStrategy = installmentPersistence;
            m_staticLookup = staticLookup;
        }

        /// <summary>
        /// Delegates to the edit model's static check, so the service and the model classify
        /// schedule types the same way.
        /// </summary>
        public bool IsEnterpriseAgreementTypeID(int paymentScheduleTypeID)
        {
            return PaymentScheduleEditModel.IsEnterpriseAgreementTypeID(paymentScheduleTypeID);
        }

        /// <summary>
        /// Fills a fresh create model from the contract with default choices: every 3 months, paid
        /// after the frequency period occurs, obligated, 12 installments.
        /// </summary>
        public void SetupCreatePaymentScheduleModel(CreatePaymentScheduleModel model, int contractId)
        {
            Ensure.ArgumentNotNull("model", model);

            var contract = m_contract.GetContractForEdit(contractId);
            // Maps the contract type's display name to a payment schedule type ID; an unmatched
            // name gives Unknown.
            model.PaymentScheduleTypeId = GetEquivalentPaymentScheduleTypeFor(contract.ContractType.Value);
            // Enterprise-agreement types default to seat-entitlement metrics; all other types use
            // the default metric.
            model.Metric = IsEnterpriseAgreementTypeID(model.PaymentScheduleTypeId) ? (int)PaymentScheduleMetric.SeatEntitlement : (int) PaymentScheduleMetric.Default;
            model.TimingOfPayment = (int)PaymentScheduleTimingOfPayment.AfterOccurrenceOfFrequency;
            model.Frequency = (int)PaymentScheduleFrequency.Every3Months;
            model.ContractTypeId = contract.ContractType.Key;
            model.ContractName = contract.Description;
            model.ContractId = contractId;
            // A contract without a start date falls back to today's date in the operator's time
            // zone, not the server's UTC date.
            model.StartDate = contract.StartDate ?? m_systemSettings.ConvertToOperatorTimeZoneFromUTC(DateTime.UtcNow).Date;
            model.IsObligatedToPay = true;
            model.NoOfInstallments = 12;
        }

        /// <summary>
        /// Matches the name case-insensitively against the static value range of
        /// PaymentScheduleType and returns the key of the first match.
        /// </summary>
        private int GetEquivalentPaymentScheduleTypeFor(string contractTypeName)
        {
            var nullableEquivalent = m_staticLookup.Lookup(typeof(PaymentScheduleType)).Where(p => p.Value.ToLower() == contractTypeName.ToLower()).Select(p => (int?)p.Key).FirstOrDefault();
            // The int? projection lets FirstOrDefault return null for no match instead of 0, so a
            // missing match is told apart from a real key of 0.
            return nullableEquivalent ?? (int) PaymentScheduleType.Unknown;
        }

        public PaymentScheduleEditModel GetPaymentScheduleForEdit(int paymentScheduleId)
        {
            return m_persistenceStrategy.Load(paymentScheduleId);
        }

        public void SavePaymentSchedule(PaymentScheduleEditModel model)
        {
            m_persistenceStrategy.Save(model);
        }

        /// <summary>
        /// Returns the new schedule's ID; the model is changed in place by the rules below before
        /// anything is mapped.
        /// </summary>
        public int CreatePaymentSchedule(CreatePaymentScheduleModel model)
        {
            #region Logic for enterprise agreement payment schedule types
            // Maintenance agreements and software assurance always get seat-entitlement metrics
            // and yearly installments, whatever the user chose.
            if(model.PaymentScheduleTypeId == (int)PaymentScheduleType.MaintenanceAgreement || model.PaymentScheduleTypeId == (int)PaymentScheduleType.SoftwareAssurance)
            {
                model.Metric = (int) PaymentScheduleMetric.SeatEntitlement;
                model.Frequency = (int) PaymentScheduleFrequency.Every12Months;
            }

            // Seat-entitlement schedules, including those forced above, pay after the metric
            // occurs, so each installment falls due at the end of its period.
            if (model.Metric == (int) PaymentScheduleMetric.SeatEntitlement)
            {
                model.TimingOfPayment = (int) PaymentScheduleTimingOfPayment.AfterOccurrenceOfMetric;
            }

            // A schedule with no frequency gets exactly one installment, overriding the count
            // entered.
            if (model.Frequency == (int)PaymentScheduleFrequency.None)
            {
                model.NoOfInstallments = 1;
            }
            #endregion

            // One currency-rate thunk is shared by all five amounts, so any amount without a rate
            // gets the same default rate.
            var currencyFetchThunk = m_systemSettings.GetDefaultCurrencyRateThunk();
            model.FixedAmount.SetRateIDWithDefault(currencyFetchThunk);
            model.EstimatedAmount.SetRateIDWithDefault(currencyFetchThunk);
            model.BudgetedAmount.SetRateIDWithDefault(currencyFetchThunk);
            model.UnitPrice.SetRateIDWithDefault(currencyFetchThunk);
            model.SoftwareAssuranceUnitPrice.SetRateIDWithDefault(currencyFetchThunk);

            // Installments are generated before the schedule is saved because GenerateInstallments
            // also sets the schedule's EndDate, which must be in place when Save runs.
            var sch = m_persistenceStrategy.MapFromCreateModel(model);
            var installments = GenerateInstallments(model, sch);
            Session.Save(sch);

            // The schedule ID is read only after Session.Save, so this stamping must stay after
            // the save.
            installments.ForEach(inst =>inst.PaymentScheduleID = sch.PaymentScheduleID);
            Session.SaveBulk(installments);
            return sch.PaymentScheduleID;
        }

        /// <summary>
        /// Builds NoOfInstallments consecutive periods, each one following the previous, and sets
        /// the schedule's EndDate to the last period's end. A count of 0 gives an empty list and
        /// leaves EndDate untouched, and a negative count makes the List constructor throw.
        /// </summary>
        List<PaymentScheduleInstallmentEditModel> GenerateInstallments(CreatePaymentScheduleModel model, PaymentSchedule paymentSchedule)
        {
            // The count is used as the list capacity, since exactly that many items are added.
            var installments = new List<PaymentScheduleInstallmentEditModel>(model.NoOfInstallments);

            PaymentScheduleInstallmentEditModel prevInstallment = null;
            for (int i = 0; i < model.NoOfInstallments; i++)
            {
                var inst = GenerateInstallment(model, prevInstallment);
                installments.Add(inst);
                prevInstallment = inst;
            }

            if(prevInstallment != null)
            {
                paymentSchedule.EndDate = prevInstallment.InstallmentPeriodEndDate;
            }

            return installments;
        }

        static PaymentScheduleInstallmentEditModel GenerateInstallment(CreatePaymentScheduleModel model, PaymentScheduleInstallmentEditModel prevInstallment)
        {
            // The first period starts at model.StartDate, and each later one is built from the
            // previous period's start. With Every3Months and 12 installments that gives twelve
            // periods, each built from the one before. A null Frequency is passed on as 0.
            var result = prevInstallment != null ? PaymentScheduleInstallmentEditModel.CreateNextByPeriod(prevInstallment.InstallmentPeriodStartDate, model.Frequency.GetValueOrDefault()) : PaymentScheduleInstallmentEditModel.CreateWithPeriod(model.StartDate, model.Frequency.GetValueOrDefault());

            // Every generated installment gets the same amounts, quantity and obligation flag
            // taken from the create model.
            result.ActualAmount = model.FixedAmount;
            result.BudgetedAmount = model.BudgetedAmount;
            result.EstimatedAmount = model.EstimatedAmount;
            result.UnitPrice = model.UnitPrice;
            result.SoftwareAssuranceUnitPrice = model.SoftwareAssuranceUnitPrice;
            result.Quantity = model.Quantity;
            result.Obligated = model.IsObligatedToPay;

            // A null timing is treated as 0. If the timing matches neither case, DueDate keeps
            // whatever the period factory set.
            switch (model.TimingOfPayment ?? 0)
            {
                case (int)PaymentScheduleTimingOfPayment.AfterOccurrenceOfFrequency:
                    result.DueDate = result.InstallmentPeriodStartDate;
                    break;
                case (int)PaymentScheduleTimingOfPayment.AfterOccurrenceOfMetric:
                    result.DueDate = result.InstallmentPeriodEndDate;
                    break;
            }

            return result;
        }
        
        public IEnumerable<PaymentScheduleHistoryListModel> GetPaymentScheduleHistory(int paymentScheduleId)
        {
            return Session.GetHistoryModel<PaymentScheduleHistoryListModel>(h => h.PaymentScheduleID == paymentScheduleId);
        }

        #region Installments
        /// <summary>
        /// Serializes the unsaved grid changes to XML and points the query for
        /// PaymentScheduleInstallmentModel at the table function with the schedule ID and those
        /// changes. The override has to be set before Session.Query runs for it to affect the
        /// result.
        /// </summary>
        public IEnumerable<PaymentScheduleInstallmentModel> GetPaymentScheduleInstallments(int paymentScheduleID, ListChanges<int, PaymentScheduleInstallmentModel> installments)
        {
            var changesXml = installments.ToXml();
            Session.OverrideTableName<PaymentScheduleInstallmentModel>("dbo.Grid_PaymentScheduleInstallmentListByPaymentSchedule({0},{1})", paymentScheduleID, changesXml);
            var xpoResult = Session.Query<PaymentScheduleInstallmentModel>();
            return xpoResult;
        }

        /// <summary>
        /// Proposes a new installment that follows the current last one, with pending changes
        /// counted. With no installments yet, it starts at periodStartDate and leaves the amounts
        /// empty.
        /// </summary>
        public PaymentScheduleInstallmentEditModel SetupInstallmentEditModelForCreation(int paymentScheduleId, int periodTypeId, DateTime periodStartDate, ListChanges<int, PaymentScheduleInstallmentModel> installments)
        {
            // The last installment is the one with the latest PeriodEndDate, not the one with the
            // highest ID.
            var lastInstallment = GetLastInstallment(paymentScheduleId, installments);

            // The new period is built from the last installment's start date using the requested
            // periodTypeId, which may differ from the schedule's own frequency.
            PaymentScheduleInstallmentEditModel paymentEdit = lastInstallment != null ? PaymentScheduleInstallmentEditModel.CreateNextByPeriod(lastInstallment.PeriodStartDate, periodTypeId) : PaymentScheduleInstallmentEditModel.CreateWithPeriod(periodStartDate, periodTypeId);
            paymentEdit.PaymentScheduleID = paymentScheduleId;
            if (lastInstallment != null)
            {
                paymentEdit.Obligated = lastInstallment.Obligated;
                paymentEdit.BudgetedAmount = new CurrencyModel(lastInstallment.BudgetedAmountValue, lastInstallment.BudgetedAmountRateID);
                paymentEdit.EstimatedAmount = new CurrencyModel(lastInstallment.EstimatedAmountValue, lastInstallment.EstimatedAmountRateID);
                paymentEdit.ActualAmount = new CurrencyModel(lastInstallment.ActualAmountValue, lastInstallment.ActualAmountRateID);
                paymentEdit.UnitPrice = new CurrencyModel(lastInstallment.UnitPriceValue, lastInstallment.UnitPriceRateID);
                paymentEdit.SoftwareAssuranceUnitPrice = new CurrencyModel(lastInstallment.SoftwareAssuranceUnitPriceValue, lastInstallment.SoftwareAssuranceUnitPriceRateID);
                paymentEdit.Quantity = lastInstallment.Quantity;
            }

            // When a translation resource exists, its text replaces the default name. An empty or
            // whitespace translation keeps the name set by the period factory.
            var installmentNameTranslation = GetInstallmentNameTranslation(paymentEdit.InstallmentResourceName, paymentEdit.InstallmentResourceParameters);
            paymentEdit.Installment = string.IsNullOrWhiteSpace(installmentNameTranslation) ? paymentEdit.Installment : installmentNameTranslation;
            return paymentEdit;            
        }


        /// <summary>
        /// Converts a list row into an edit model, rebuilding each amount as a CurrencyModel from
        /// its separate value and rate-ID columns.
        /// </summary>
        PaymentScheduleInstallmentEditModel MapFromInstallmentListModel(PaymentScheduleInstallmentModel model)
        {
            return new PaymentScheduleInstallmentEditModel
            {
                Installment = model.Installment,
                PaymentScheduleDetailID = model.InstallmentId,
                PaymentScheduleID = model.PaymentScheduleID,
                PaymentDate = model.PaymentDate,
                InstallmentPeriodStartDate = model.PeriodStartDate,
                InstallmentPeriodEndDate = model.PeriodEndDate,
                PaymentScheduleDetailPaymentStatusID = model.InstallmentStatus,
                Obligated = model.Obligated,
                ActualAmount = new CurrencyModel(model.ActualAmountValue, model.ActualAmountRateID),
                BudgetedAmount = new CurrencyModel(model.BudgetedAmountValue, model.BudgetedAmountRateID),
                EstimatedAmount = new CurrencyModel(model.EstimatedAmountValue, model.EstimatedAmountRateID),
                InstallmentNotes = model.InstallmentNotes,
                UnitPrice = new CurrencyModel(model.UnitPriceValue, model.UnitPriceRateID),
                Quantity = model.Quantity,
                SoftwareAssuranceUnitPrice = new CurrencyModel(model.SoftwareAssuranceUnitPriceValue, model.SoftwareAssuranceUnitPriceRateID),
                InstallmentResourceName = model.InstallmentResourceName,
                InstallmentResourceParameters = model.InstallmentResourceParameters,
            };
        }

        public PaymentScheduleInstallmentEditModel GetPaymentScheduleInstallmentForEdit(int paymentScheduleDetailId, int paymentScheduleId, ListChanges<int, PaymentScheduleInstallmentModel> installments)
        {
            // Looks the installment up in the same list the grid shows, so installments that exist
            // only as pending changes can also be edited.
            var installment = GetPaymentScheduleInstallments(paymentScheduleId, installments).FirstOrDefault(m => m.InstallmentId == paymentScheduleDetailId);
            return MapFromInstallmentListModel(installment);            
        }

        /// <summary>
        /// The installment save and the schedule EndDate update run in one transaction, so both are
        /// committed together.
        /// </summary>
        public int CreateInstallment(PaymentScheduleInstallmentEditModel model)
        {
            Session.BeginTransaction();
            Session.Save(model);

            var scheduleQuery = from mod in Session.Query<PaymentSchedule>() where mod.PaymentScheduleID == model.PaymentScheduleID select mod;
            var schedule = scheduleQuery.FirstOrDefault();
            // Only schedules with a recurring frequency are extended to the new installment's
            // period end. None and OneTimeCharge schedules keep their EndDate.
            if(schedule != null && schedule.PeriodTypeID != (int)PaymentScheduleFrequency.None && schedule.PeriodTypeID != (int)PaymentScheduleFrequency.OneTimeCharge)
            {
                schedule.EndDate = model.InstallmentPeriodEndDate;
                Session.Save(schedule);
            }
            Session.CommitTransaction();

            // The detail ID is read after the save and commit, which is when the new row's key is
            // available.
            return model.PaymentScheduleDetailID;
        }

        /// <summary>
        /// Marks the latest-ending installment as removed in the change set passed in and returns
        /// that same object, so the caller's changes are updated in place.
        /// </summary>
        public ListChanges<int, PaymentScheduleInstallmentModel> DeletePaymentScheduleLastInstallment(int paymentScheduleID, ListChanges<int, PaymentScheduleInstallmentModel> installments)
        {
            var installment = GetLastInstallment(paymentScheduleID, installments);
            installments.Removed.Add(installment);

            // If the removed installment was itself a pending addition, it is also dropped from
            // Added so it is not inserted and removed in the same save.
            var idx = installments.Added.FindIndex(psd => psd.InstallmentId == installment.InstallmentId);
            if (idx != -1)
                installments.Added.RemoveAt(idx);

            return installments;
        }

        PaymentScheduleInstallmentModel GetLastInstallment(int paymentScheduleId, ListChanges<int, PaymentScheduleInstallmentModel> installments)
        {
            return GetPaymentScheduleInstallments(paymentScheduleId, installments).OrderByDescending(m => m.PeriodEndDate).FirstOrDefault();
        }

        /// <summary>
        /// Looks up a translation by resource name and fills its format placeholders from the
        /// ';'-separated parameters. For example, parameters "3;4" give {0}=3 and {1}=4. Without a
        /// translation the result is an empty string.
        /// </summary>
        string GetInstallmentNameTranslation(string resourceName, string resourceParameters)
        {
            var result = string.Empty;
            var paymentScheduleTranslation = Session.GetObjectByKey<ComplianceTranslation>(resourceName);
            if (paymentScheduleTranslation != null)
            {
                var parameters = resourceParameters.Split(';');
                result = string.Format(paymentScheduleTranslation.ResourceValue, parameters);
            }

            return result;
        }

        #endregion

        #region Licenses

        public IEnumerable<PaymentScheduleLicenseListModel> GetLicensesForPaymentSchedule(int? paymentScheduleId, ListChanges<int> changes)
        {
            // Passes the schedule ID and the pending license changes to the table function, so the
            // grid shows saved links together with unsaved edits.
            Session.SetChangesTableFunction<PaymentScheduleLicenseListModel, int>("dbo.Grid_LicensesByPaymentScheduleID({0}, @Changes)", changes, paymentScheduleId);
            var xpoResult = Session.Query<PaymentScheduleLicenseListModel>();
            return xpoResult;
        }
               
        /// <summary>
        /// Restricts the search to licenses linked to the given contract, then wraps the query so
        /// the search text is applied to it.
        /// </summary>
        public IEnumerable<PaymentScheduleLicenseSearchModel> SearchForContractRelatedLicenses(string searchText, int contractId)
        {
            var query = Session.Query<PaymentScheduleLicenseSearchModel>().Where(l => l.ContractID == contractId);
            var searchQuery = new SearchQueryable<PaymentScheduleLicenseSearchModel>(query, searchText);
            return searchQuery;
        }
        #endregion

        #region Assets

        public IEnumerable<PaymentScheduleAssetListModel> GetAssetsForPaymentSchedule(int? paymentScheduleId, ListChanges<int, PaymentScheduleAssetEditModel> changes)
        {
            // Same pattern as for licenses, but the pending changes are full asset edit models
            // rather than bare IDs.
            Session.SetChangesTableFunction<PaymentScheduleAssetListModel, PaymentScheduleAssetEditModel>("dbo.Grid_AssetsByPaymentScheduleID({0}, @Changes)", changes, paymentScheduleId);
            var xpoResult = Session.Query<PaymentScheduleAssetListModel>();
            return xpoResult;
        }

        /// <summary>
        /// Only assets linked to the given contract are searched.
        /// </summary>
        public IEnumerable<PaymentScheduleAssetSearchModel> SearchForContractRelatedAssets(string searchText, int contractId)
        {
            var query = Session.Query<PaymentScheduleAssetSearchModel>().Where(m => m.ContractId == contractId);
            var searchQuery = new SearchQueryable<PaymentScheduleAssetSearchModel>(query, searchText);
            return searchQuery;
        }

        /// <summary>
        /// If the asset is already on the schedule, counting pending changes, its current link and
        /// coverage dates are loaded for editing. Otherwise an empty model is returned for a new
        /// link.
        /// </summary>
        public PaymentScheduleAssetEditModel SetUpPaymentScheduleAssetEditModel(int paymentScheduleId, int assetId, ListChanges<int, PaymentScheduleAssetEditModel> changes)
        {
            // The asset list is rebuilt through the table function each time, so the lookup sees
            // the current unsaved changes.
            var existingAsset = GetAssetsForPaymentSchedule(paymentScheduleId, changes).Where(m => m.AssetID == assetId).FirstOrDefault();
            if (existingAsset != null)
            {
                return new PaymentScheduleAssetEditModel
                {
                    AssetContractId = existingAsset.AssetContractId,
                    AssetId = existingAsset.AssetID,
                    AssetContractPaymentScheduleId = existingAsset.AssetContractPaymentScheduleId,
                    AssetName = existingAsset.Description,
                    CoverageStartDate = existingAsset.CoverageStartDate,
                    CoverageEndDate = existingAsset.CoverageEndDate
                };
            }

            return new PaymentScheduleAssetEditModel();
        }

        #endregion
    }
}
