using System;
using DevExpress.Xpo;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Data.ViewModels.PaymentSchedules
{
    /// <summary>
    /// A payment schedule on its edit page, with the changes to its installments, licences and assets; it is
    /// stored as a row of the table PaymentSchedule.
    /// </summary>
    [Persistent("PaymentSchedule")]
    public class PaymentScheduleEditModel : EditModelBase
    {
        public PaymentScheduleEditModel()
        {
            BuyoutCost = new CurrencyModel();
            Installments = new ListChanges<int, PaymentScheduleInstallmentModel>();
            Licenses = new ListChanges<int>();
            Assets = new ListChanges<int, PaymentScheduleAssetEditModel>();
        }

        [System.ComponentModel.DataAnnotations.Key]
        [DevExpress.Xpo.Key(true)]
        [Persistent("PaymentScheduleID")]
        public int PaymentScheduleId { get; set; }

        [Persistent("PaymentScheduleTypeID")]
        public int PaymentScheduleTypeId { get; set; }

        [Persistent("ContractID")]
        public int ContractId { get; set; }

        [Persistent("Description")]
        public string PaymentScheduleName { get; set; }

        [Persistent("IncludeNewAssetsAndLicenses")]
        public bool IsAutoLinked { get; set; }

        [Persistent("Comment")]
        public string Notes { get; set; }

        [Persistent("CreationUser")]
        public string CreatedBy { get; set; }

        public DateTime? CreationDate { get; set; }

        [Persistent("UpdatedUser")]
        public string LastUpdatedBy { get; set; }

        [Persistent("UpdatedDate")]
        public DateTime? LastUpdatedDate { get; set; }

        public string LeaseNumber { get; set; }

        public DateTime? LeaseTerminationDate { get; set; }

        public string LeaseTerminationReason { get; set; }

        [Persistent("PaymentScheduleCategoryID")]
        public int Metric { get; set; }

        [Persistent("PaymentScheduleTermID")]
        public int TimingOfPayment { get; set; }

        public int PeriodTypeID { get; set; }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string ContractName { get; set; }

        public int ContractType { get; set; }

        public CurrencyModel BuyoutCost { get; set; }

        [Persistent("BuyoutCost")]
        public decimal? BuyoutCostValue
        {
            get { return BuyoutCost == null ? null : BuyoutCost.Value; }
            set { BuyoutCost = new CurrencyModel(value, BuyoutCost == null ? null : BuyoutCost.RateID); }
        }

        [Persistent("BuyoutCostRateID")]
        public int? BuyoutCostRateID
        {
            get { return BuyoutCost == null ? null : BuyoutCost.RateID; }
            set { BuyoutCost = new CurrencyModel(BuyoutCost == null ? null : BuyoutCost.Value, value); }
        }

        /// <summary>
        /// The installments added, edited and removed on the page.
        /// </summary>
        public ListChanges<int, PaymentScheduleInstallmentModel> Installments { get; set; }

        /// <summary>
        /// The licences' contract links (SoftwareLicenseContractID) added to and removed from the schedule on the page.
        /// </summary>
        public ListChanges<int> Licenses { get; set; }

        /// <summary>
        /// The assets added, edited and removed on the page.
        /// </summary>
        public ListChanges<int, PaymentScheduleAssetEditModel> Assets { get; set; }

        /// <summary>
        /// Whether the payment schedule type is one of an enterprise agreement: a maintenance agreement or software assurance.
        /// </summary>
        public static bool IsEnterpriseAgreementTypeID(int paymentScheduleTypeID)
        {
            return paymentScheduleTypeID == (int)PaymentScheduleType.MaintenanceAgreement || paymentScheduleTypeID == (int)PaymentScheduleType.SoftwareAssurance;
        }
    }
}
