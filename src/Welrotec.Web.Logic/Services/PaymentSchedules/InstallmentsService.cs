/*
 * Reads and changes payment-schedule installments. List queries run through the base class
 * Session, while single-installment loading, saving, status changes and the obliged-to-pay flag go
 * through the injected InstallmentPersistenceStrategy. Completing a payment writes status 1 and
 * cancelling writes status 3, while the due lists keep only status 2, so finished or cancelled
 * installments leave those lists. GetInstallmentForEdit loads the installment first and then
 * copies contract and schedule details onto it from a PaymentScheduleInfoModel query.
 */
using Welrotec.Web.Data.ViewModels.PaymentSchedules;
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Logic.Services.SystemSettings;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Core;
using Welrotec.Web.Logic.Auditing;

namespace Welrotec.Web.Logic.Services.PaymentSchedules
{
    [LogicServiceAudit]
    public class InstallmentsService : LogicServiceBase<IInstallmentsService>, IInstallmentsService
    {
        private ISystemSettingsService m_systemSettings;
        private PaymentSchedulePersistenceStrategy m_persistenceStrategy;
        private InstallmentPersistenceStrategy m_installmentPersistenceStrategy;

        public InstallmentsService(IComplianceDatabaseLayer databaseLayer, ISystemSettingsService systemSettings, PaymentSchedulePersistenceStrategy paymentSchedulePersistence,InstallmentPersistenceStrategy installmentPersistence)
            : base(databaseLayer)
        {
            m_systemSettings = systemSettings;
            m_persistenceStrategy = paymentSchedulePersistence;
            m_installmentPersistenceStrategy = installmentPersistence;
        }

        public IEnumerable<InstallmentListModel> GetAllInstallments()
        {
            // Returns every InstallmentListModel row with no filter.
            return Session.Query<InstallmentListModel>();
        }

        public void CancelPayment(int[] ids)
        {
            // Every id in the array gets status 3 in one call to the persistence strategy.
            int PaymentCancelledStatusID = 3;
            m_installmentPersistenceStrategy.UpdatePaymentStatus(ids, PaymentCancelledStatusID);
        }

        public void CompletePayment(int[] ids)
        {
            // Same path as CancelPayment, but with status 1.
            int PaidStatusID = 1;
            m_installmentPersistenceStrategy.UpdatePaymentStatus(ids, PaidStatusID);
        }

        public void UpdateObligedToPay(int id, bool obligated)
        {
            m_installmentPersistenceStrategy.UpdateObligedToPay(id, obligated);
        }

        public IEnumerable<InstallmentDueListModel> GetAllInstallmentsDue()
        {
            // Only status 2 counts as due; after CompletePayment or CancelPayment sets 1 or 3, an
            // installment no longer appears here.
            return Session.Query<InstallmentDueListModel>().Where(x => x.InstallmentStatus == 2);
        }

        public InstallmentEditModel GetInstallmentForEdit(int id)
        {
            // If Load returns null, the method returns null without querying schedule info.
            var viewModel = m_installmentPersistenceStrategy.Load(id);

            if (viewModel != null)
            {
                // Takes the first schedule row whose id matches the installment's
                // PaymentScheduleID; if none matches, the contract and schedule fields keep
                // whatever Load set.
                var paymentScheduleInfoModel = this.Session.Query<PaymentScheduleInfoModel>().FirstOrDefault(p => p.PaymentScheduleId == viewModel.PaymentScheduleID);
                if (paymentScheduleInfoModel != null)
                {
                    viewModel.ContractName = paymentScheduleInfoModel.ContractName;
                    viewModel.PaymentScheduleName = paymentScheduleInfoModel.PaymentScheduleName;
                    viewModel.ContractStatusID = paymentScheduleInfoModel.ContractStatusID;
                    viewModel.PaymentScheduleTypeId = paymentScheduleInfoModel.PaymentScheduleTypeID;
                    // Metric is filled from the schedule's category ID.
                    viewModel.Metric = paymentScheduleInfoModel.PaymentScheduleCategoryID;
                }
            }

            return viewModel;
        }

        public void SaveInstallment(InstallmentEditModel installment)
        {
            m_installmentPersistenceStrategy.Save(installment);
        }

        public IEnumerable<InstallmentLicenseListModel> GetAllLicensesPaymentsDue()
        {
            // Builds the query with the custom property info for object 12, passed as a callback,
            // then keeps only status 2 as GetAllInstallmentsDue does.
            return CustomPropertyHelper.QueryCustom<InstallmentLicenseListModel>(Session, () => CustomPropertyHelper.GetAllCustomPropertiesInfoForObject(12)).Where(x => x.InstallmentStatus == 2);
        }

        public IEnumerable<PaymentScheduleYear> GetAllPaymentScheduleYears()
        {
            // Points PaymentScheduleYear at dbo.PaymentScheduleYearInfo on the shared Session; it
            // must run before the Query below so the rows are read from that table.
            Session.OverrideTableName<PaymentScheduleYear>("dbo.PaymentScheduleYearInfo");
            // Each row is copied into a new object that carries only YearField, and its other
            // properties stay at their defaults.
            return Session.Query<PaymentScheduleYear>().Select(v => new PaymentScheduleYear { YearField = v.YearField });
        }
    }
}
