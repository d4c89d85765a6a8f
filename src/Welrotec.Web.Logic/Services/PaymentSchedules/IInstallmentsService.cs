/*
 * Declares installment listings, edit and save of one installment by int id, and payment schedule
 * years.
 */
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels.PaymentSchedules;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.PaymentSchedules
{
    public interface IInstallmentsService : ILogicService
    {
        IEnumerable<InstallmentListModel> GetAllInstallments();

        /// <summary>
        /// CancelPayment and CompletePayment each take an array of ids, so several installments
        /// change in one call.
        /// </summary>
        void CancelPayment(int[] ids);

        void CompletePayment(int[] ids);

        IEnumerable<InstallmentDueListModel> GetAllInstallmentsDue();
        InstallmentEditModel GetInstallmentForEdit(int id);

        void SaveInstallment(InstallmentEditModel installment);

        IEnumerable<InstallmentLicenseListModel> GetAllLicensesPaymentsDue();

        IEnumerable<PaymentScheduleYear> GetAllPaymentScheduleYears();
    }
}
