using System.Collections.Generic;
using System.Data;
using System.Linq;

using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels.PaymentSchedules;
using Welrotec.Web.Logic.Services.SystemSettings;

using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary> Payment schedule persistence strategy </summary>
    public class InstallmentPersistenceStrategy : PersistenceStrategyBase<InstallmentEditModel>
    {
        private static readonly ILogger m_Log = LogManager.GetLogger<InstallmentPersistenceStrategy>();

        private readonly ISystemSettingsService m_systemSettings;

        /// <summary> Initializes a new instance of the <see cref="InstallmentPersistenceStrategy" /> class. </summary>
        /// <param name="databaseLayer">  The database layer. </param>
        /// <param name="systemSettings"> The system settings service. </param>
        public InstallmentPersistenceStrategy(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService systemSettings)
            : base(databaseLayer, new MergeConcurrencyStrategy<InstallmentEditModel>())
        {
            Ensure.ArgumentNotNull("systemSettings", systemSettings);

            m_systemSettings = systemSettings;
        }

        /// <summary> Loads the empty core. </summary>
        /// <param name="type"> The type. </param>
        /// <returns> The empty model. </returns>
        protected override InstallmentEditModel LoadEmptyCore(int? type)
        {
            return new InstallmentEditModel();
        }

        /// <summary>Retrieves an instance of the specified entity type from the database with the specified key.</summary>
        /// <param name="key">The primary key value for the database row.</param>
        /// <returns>An instance of the specified entity type.</returns>
        protected override InstallmentEditModel LoadCore(int key)
        {
            InstallmentEditModel model = Session
                                                    .Query<InstallmentEditModel>()
                                                    .Where(mod => mod.PaymentScheduleDetailID == key)
                                                    .FirstOrDefault();

            // First or default will return null if nothing is found
            return model;
        }

        /// <summary>Persists an entity type to the database (that is, inserting to the database if it is a new entity, or updating
        /// to the database if it is an existing entity.</summary>
        /// <param name="model">The model.</param>
        protected override void CreateCore(InstallmentEditModel model)
        {
            // Save and commit share one transaction. If Save throws, the commit is skipped and the
            // transaction is disposed without committing.
            using (Session.DoTransaction())
            {
                Session.Save(model);
                Session.ExplicitCommitTransaction();
            }
        }

        /// <inheritdoc />
        protected override void UpdateCore(int key, InstallmentEditModel updatedModel)
        {
            // The row is loaded inside the same transaction as the save, so the merge compares
            // against the state this transaction reads.
            using (IDbTransaction transaction = Session.DoTransaction())
            {
                // Pull the loaded value for comparison. This is the value which was loaded from the database at the beginning
                // of the transaction.
                InstallmentEditModel loadedModel = Load(key);

                // LoadCore returns null when no row matches the key. Stopping here avoids merging
                // against a null model.
                if (loadedModel == null)
                    throw new System.InvalidOperationException("No payment schedule detail exists for key " + key);

                // Used to override OPTIMISTIC locking.
                Session.UnregisterObject(loadedModel);

                // validate that all the default rates are set now because the SanitizeAndValidate <c>RequiredCurrencyRates</c> call
                // likely did not contain all of the model's member currencies
                updatedModel.BudgetedAmount.SetRateIDWithDefault(m_systemSettings.GetDefaultCurrencyRateThunk());
                // Each of the five currency amounts gets a rate before the merge, so the merge
                // compares complete currency values.
                updatedModel.ActualAmount.SetRateIDWithDefault(m_systemSettings.GetDefaultCurrencyRateThunk());
                updatedModel.EstimatedAmount.SetRateIDWithDefault(m_systemSettings.GetDefaultCurrencyRateThunk());
                updatedModel.UnitPrice.SetRateIDWithDefault(m_systemSettings.GetDefaultCurrencyRateThunk());
                updatedModel.SoftwareAssuranceUnitPrice.SetRateIDWithDefault(m_systemSettings.GetDefaultCurrencyRateThunk());

                // Let the registered strategy attempt to merge the changes.
                List<ConcurrencyConflict> conflicts;
                // updatedModel is passed as both the first and second argument, and updatedModel
                // is the object saved afterwards. Any conflict throws below, so nothing is saved.
                if (Concurrency.TryMerge(updatedModel, updatedModel, loadedModel, out conflicts))
                {
                    // If successful, save the changes...
                    updatedModel.PaymentScheduleDetailID = loadedModel.PaymentScheduleDetailID;
                    // The ID was just copied from the loaded row, so the save targets the row for
                    // key whatever ID the incoming model carried. The write goes through the
                    // PaymentScheduleDetail layer, not Session.Save.
                    DatabaseLayer.PaymentScheduleDetail.Save(MapToLegacyModel(updatedModel));
                }
                else
                {
                    // If not, this is not handled!
                    throw new System.NotSupportedException("Handling of concurrency conflicts is not supported.");
                }

                // The commit is only reached after a successful merge and save. Either exception
                // above leaves the transaction uncommitted.
                Session.ExplicitCommitTransaction();
            }
        }

        /// <inheritdoc />
        protected override void DeleteCore(int key)
        {
            // Deletion always throws, whatever the key.
            throw new System.NotSupportedException("Deleting installments is not supported.");
        }

        /// <summary>
        /// Builds the PaymentScheduleDetail row from the edit model. A null Quantity becomes 0.
        /// Installment maps to PeriodCovered.
        /// </summary>
        private PaymentScheduleDetail MapToLegacyModel(InstallmentEditModel model)
        {
            var retval = new PaymentScheduleDetail
            {
                PaymentScheduleDetailID = model.PaymentScheduleDetailID,
                PaymentScheduleID = model.PaymentScheduleID,
                PaymentScheduleDetailPaymentStatusID = model.PaymentScheduleDetailPaymentStatusID,
                PeriodCovered = model.Installment,
                PeriodStartDate = model.PeriodStartDate,
                PeriodEndDate = model.PeriodEndDate,
                Obligated = model.Obligated,       
                Notes = model.Notes,                
                Quantity = model.Quantity ?? 0,
            };
            // The dates go through the Nullable properties, so a missing payment or due date stays
            // null instead of taking a default.
            retval.PaymentDateNullable = model.PaymentDate;
            retval.DueDateNullable = model.DueDate;


            // Each amount moves its value and rate ID together. The default rate thunk is given
            // for a missing rate.
            CurrencyModel.TransferCurrencyValues(
                () => model.ActualAmountValue,
                () => model.ActualAmountRateID,
                v => retval.ActualAmountNullable = v,
                r => retval.ActualAmountRateIDNullable = r,
                m_systemSettings.GetDefaultCurrencyRateThunk());

            CurrencyModel.TransferCurrencyValues(
                () => model.BudgetedAmountValue,
                () => model.BudgetedAmountRateID,
                v => retval.BudgetedAmountNullable = v,
                r => retval.BudgetedAmountRateIDNullable = r,
                m_systemSettings.GetDefaultCurrencyRateThunk());

            CurrencyModel.TransferCurrencyValues(
               () => model.EstimatedAmountValue,
               () => model.EstimatedAmountRateID,
               v => retval.EstimatedAmountNullable = v,
               r => retval.EstimatedAmountRateIDNullable = r,
               m_systemSettings.GetDefaultCurrencyRateThunk());

            CurrencyModel.TransferCurrencyValues(
                () => model.UnitPriceValue,
                () => model.UnitPriceRateID,
                v => retval.UnitPriceNullable = v,
                r => retval.UnitPriceRateIDNullable = r,
                m_systemSettings.GetDefaultCurrencyRateThunk());

            CurrencyModel.TransferCurrencyValues(
                () => model.SoftwareAssuranceUnitPriceValue,
                () => model.SoftwareAssuranceUnitPriceRateID,
                v => retval.SoftwareAssuranceUnitPriceNullable = v,
                r => retval.SoftwareAssuranceUnitPriceRateIDNullable = r,
                m_systemSettings.GetDefaultCurrencyRateThunk());

            return retval;
        }
        
        /// <summary> Updates the payment status. </summary>
        /// <param name="ids">    The ids. </param>
        /// <param name="status"> The status. </param>
        public void UpdatePaymentStatus(int[] ids, int status)
        {
            // Server local time is converted to the operator's time zone before the procedure
            // stores it.
            var time = m_systemSettings.ConvertToOperatorTimeZoneFromLocal(System.DateTime.Now);
            // All IDs go to one procedure call as a single formatted list, so every listed row
            // gets the same status and timestamp.
            Session.ExecuteProcedure("PaymentScheduleDetailUpdatePaymentStatusByIDs", MultiEditHelper.FormatListOfIDs(ids), status, time);
        }
        
        /// <summary> Updates the obliged to pay. </summary>
        /// <param name="id">     The id. </param>
        /// <param name="obligated"> If set to <c>true</c> [is obliged to pay]. </param>
        public void UpdateObligedToPay(int id, bool obligated)
        {
            // Changes only the Obligated flag of the single row with this ID.
            Session.ExecuteProcedure("PaymentScheduleDetailUpdateObligatedByID", id, obligated);
        }
    }
}
