/*
 * Declares the payment schedule contract: creating a schedule for a contract, editing and saving
 * it, reading its history, and managing its installments, licenses and assets. Installment,
 * license and asset methods take a ListChanges argument next to the schedule id.
 * DeletePaymentScheduleLastInstallment returns a ListChanges of the same type, so the caller gets
 * a collection back instead of a void result.
 */
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.PaymentSchedules;
using Welrotec.Web.Core;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.PaymentSchedules
{
    public interface IPaymentSchedulesService : ILogicService
    {
        bool IsEnterpriseAgreementTypeID(int paymentScheduleTypeID);
        /// <summary>
        /// Takes the model to set up along with the contract id and returns nothing.
        /// CreatePaymentSchedule later receives the same model type.
        /// </summary>
        void SetupCreatePaymentScheduleModel(CreatePaymentScheduleModel model, int contractId);
        IEnumerable<PaymentScheduleHistoryListModel> GetPaymentScheduleHistory(int paymentScheduleId);
        PaymentScheduleEditModel GetPaymentScheduleForEdit(int paymentScheduleId);
        /// <summary>
        /// Returns the new schedule's id as an int.
        /// </summary>
        int CreatePaymentSchedule(CreatePaymentScheduleModel model);
        void SavePaymentSchedule(PaymentScheduleEditModel model);
        /// <summary>
        /// Needs a period type id and a period start date in addition to the schedule id and the
        /// current installment changes.
        /// </summary>
        PaymentScheduleInstallmentEditModel SetupInstallmentEditModelForCreation(int paymentScheduleId, int periodTypeId, DateTime periodStartDate, ListChanges<int, PaymentScheduleInstallmentModel> installments);
        IEnumerable<PaymentScheduleInstallmentModel> GetPaymentScheduleInstallments(int paymentScheduleID, ListChanges<int, PaymentScheduleInstallmentModel> installments);
        ListChanges<int, PaymentScheduleInstallmentModel> DeletePaymentScheduleLastInstallment(int paymentScheduleID, ListChanges<int, PaymentScheduleInstallmentModel> installments);
        PaymentScheduleInstallmentEditModel GetPaymentScheduleInstallmentForEdit(int paymentScheduleDetailId, int paymentScheduleId, ListChanges<int, PaymentScheduleInstallmentModel> installments);
        /// <summary>
        /// The schedule id is nullable here and in GetAssetsForPaymentSchedule. Licenses use the
        /// single-type ListChanges&lt;int&gt;, while assets carry edit models.
        /// </summary>
        IEnumerable<PaymentScheduleLicenseListModel> GetLicensesForPaymentSchedule(int? paymentScheduleId, ListChanges<int> changes);
        /// <summary>
        /// Both contract-related searches take free text plus the contract id.
        /// </summary>
        IEnumerable<PaymentScheduleLicenseSearchModel> SearchForContractRelatedLicenses(string searchText, int contractId);
        IEnumerable<PaymentScheduleAssetListModel> GetAssetsForPaymentSchedule(int? paymentScheduleId, ListChanges<int, PaymentScheduleAssetEditModel> changes);
        IEnumerable<PaymentScheduleAssetSearchModel> SearchForContractRelatedAssets(string searchText, int contractId);
        PaymentScheduleAssetEditModel SetUpPaymentScheduleAssetEditModel(int paymentScheduleId, int assetId, ListChanges<int, PaymentScheduleAssetEditModel> changes);
    }
}
