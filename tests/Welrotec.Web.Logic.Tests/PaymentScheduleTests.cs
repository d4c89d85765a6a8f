using System;
using System.Collections.Generic;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.PaymentSchedules;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Welrotec.Web.Logic.Services.PaymentSchedules;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class PaymentScheduleTests
    {
        [Fact]
        public void APaymentScheduleIsUpdatedWithItsInstallmentsLicencesAndAssetsAndLosesItsLastInstallment()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var strategy = WebHost.Resolve<PaymentSchedulePersistenceStrategy>();
                var layer = WebHost.Resolve<IComplianceDatabaseLayer>();
                Contract contract = NewContract("Schedule update contract");
                int id = NewSchedule(contract, "Quarterly support");
                int[] licenseContracts = LicenseContracts(contract, "Schedule licence A", "Schedule licence B");
                int[] assetContracts = AssetContracts(contract, "Schedule asset A", "Schedule asset B");

                PaymentScheduleEditModel schedule = strategy.Load(id);
                schedule.Notes = "Paid by finance";
                schedule.Installments.Added.AddRange(Quarters(id, new DateTime(2025, 1, 1), 3));
                schedule.Licenses.Added.AddRange(licenseContracts);
                schedule.Assets.Added.AddRange(assetContracts.Select(a => new PaymentScheduleAssetEditModel { AssetContractId = a, CoverageStartDate = new DateTime(2025, 1, 1) }));
                strategy.Save(schedule);

                PaymentScheduleEditModel loaded = strategy.Load(id);
                Assert.Equal("Paid by finance", loaded.Notes);
                Assert.Equal("Schedule update contract", loaded.ContractName);
                Assert.Equal(new DateTime(2025, 9, 30), loaded.EndDate);
                Assert.Equal(new[] { "Schedule licence A", "Schedule licence B" }, WebHost.Resolve<ILogic>().Installments.GetAllLicensesPaymentsDue()
                    .Where(l => l.PaymentScheduleID == id).Select(l => l.LicenseName).Distinct().OrderBy(n => n));
                Assert.Equal(assetContracts, layer.AssetContractPaymentSchedule.GetAllByPaymentScheduleID(id).Select(a => a.AssetContractID).OrderBy(a => a));

                int last = InstallmentIDs(id).Last();
                loaded.Installments.Removed.Add(new PaymentScheduleInstallmentModel { InstallmentId = last, PaymentScheduleID = id });
                strategy.Save(loaded);

                Assert.Equal(2, InstallmentIDs(id).Length);
                Assert.Equal(new DateTime(2025, 6, 30), strategy.Load(id).EndDate);
            }
        }

        [Fact]
        public void InstallmentsAreListedEditedCompletedAndCancelledInTheirYears()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var installments = WebHost.Resolve<ILogic>().Installments;
                int id = ScheduleWithInstallments("Installments contract", new DateTime(2031, 1, 1), 3);
                int[] ids = InstallmentIDs(id);

                InstallmentEditModel installment = installments.GetInstallmentForEdit(ids[0]);
                Assert.Equal("Installments contract", installment.ContractName);
                Assert.Equal("Installments contract schedule", installment.PaymentScheduleName);
                installment.Notes = "Invoice 42";
                installment.ActualAmount = new CurrencyModel(250m, null);
                installments.SaveInstallment(installment);

                installments.CompletePayment(new[] { ids[0] });
                installments.CancelPayment(new[] { ids[1] });

                InstallmentEditModel paid = installments.GetInstallmentForEdit(ids[0]);
                Assert.Equal("Invoice 42", paid.Notes);
                Assert.Equal(250m, paid.ActualAmount.Value);
                Assert.NotNull(paid.ActualAmount.RateID);
                Assert.Equal(new[] { 1, 3, 2 }, installments.GetAllInstallments().Where(i => i.PaymentScheduleID == id).Select(i => i.InstallmentStatus));
                Assert.NotNull(paid.PaymentDate);
                Assert.Contains("2031", installments.GetAllPaymentScheduleYears().Select(y => y.YearField));
            }
        }

        [Fact]
        public void ThePaymentScheduleDropDownsOfferTheFrequenciesAndTheInstallmentYears()
        {
            using (WebHost.BeginRequest("admin"))
            {
                ScheduleWithInstallments("Drop-down contract", new DateTime(2040, 7, 1), 3);

                IList<KeyValuePair<object, string>> periods = WebHost.Resolve<PaymentSchedulePeriodTypesRangeLookupStrategy>().Lookup();
                IList<KeyValuePair<object, string>> years = WebHost.Resolve<PaymentScheduleInstallmentYearLookupStrategy>().Lookup(null);

                Assert.Contains(periods, p => (int)p.Key == (int)PaymentScheduleFrequency.Every3Months && p.Value == "Every 3 months");
                Assert.DoesNotContain(periods, p => (int)p.Key == PeriodType.Year);
                Assert.Equal(new object[] { 2041, 2040 }, years.Select(y => y.Key).Where(y => (int)y >= 2040));
            }
        }

        [Fact]
        public void CompletingOrCancellingAnInstallmentTakesItOffTheInstallmentsDue()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var installments = WebHost.Resolve<ILogic>().Installments;
                int id = ScheduleWithInstallments("Due contract", new DateTime(2032, 1, 1), 3);
                int[] ids = InstallmentIDs(id);
                Func<IEnumerable<int>> due = () => installments.GetAllInstallmentsDue().Where(i => i.PaymentScheduleID == id).Select(i => i.PaymentScheduleDetailID);
                Assert.Equal(ids, due());

                installments.CompletePayment(new[] { ids[0] });
                installments.CancelPayment(new[] { ids[2] });

                Assert.Equal(new[] { ids[1] }, due());
            }
        }

        /// <summary>
        /// A payment schedule of a new contract, given its quarterly installments through the payment schedule strategy.
        /// </summary>
        private static int ScheduleWithInstallments(string contractName, DateTime start, int count)
        {
            var strategy = WebHost.Resolve<PaymentSchedulePersistenceStrategy>();
            int id = NewSchedule(NewContract(contractName), contractName + " schedule");
            PaymentScheduleEditModel schedule = strategy.Load(id);
            schedule.Installments.Added.AddRange(Quarters(id, start, count));
            strategy.Save(schedule);
            return id;
        }

        /// <summary>
        /// Due installments of three months each, from the day on.
        /// </summary>
        private static IEnumerable<PaymentScheduleInstallmentModel> Quarters(int paymentScheduleID, DateTime start, int count)
        {
            return Enumerable.Range(0, count).Select(i => new PaymentScheduleInstallmentModel
            {
                PaymentScheduleID = paymentScheduleID,
                Installment = "Quarter " + (i + 1),
                PeriodStartDate = start.AddMonths(3 * i),
                PeriodEndDate = start.AddMonths(3 * (i + 1)).AddDays(-1),
                DueDate = start.AddMonths(3 * i),
                InstallmentStatus = 2,
                Obligated = true,
                BudgetedAmountValue = 100m
            }).ToList();
        }

        private static int[] InstallmentIDs(int paymentScheduleID)
        {
            return WebHost.Resolve<ILogic>().Installments.GetAllInstallments().Where(i => i.PaymentScheduleID == paymentScheduleID).Select(i => i.PaymentScheduleDetailID).ToArray();
        }

        /// <summary>
        /// A contract, stored directly: no job in the build makes contracts yet.
        /// </summary>
        private static Contract NewContract(string name)
        {
            var contract = new Contract { ContractNo = "PS-" + name, ContractName = name, ContractTypeID = 1 };
            WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession().Save(contract);
            return contract;
        }

        /// <summary>
        /// A payment schedule of the contract, stored directly: the service that creates schedules takes the contract
        /// service, which is not in the build yet.
        /// </summary>
        private static int NewSchedule(Contract contract, string name)
        {
            var schedule = new PaymentSchedule
            {
                ContractID = contract.ContractID,
                Description = name,
                PeriodTypeID = (int)PaymentScheduleFrequency.Every3Months,
                PaymentScheduleCategoryID = (int)PaymentScheduleMetric.Default,
                PaymentScheduleTermID = (int)PaymentScheduleTimingOfPayment.AfterOccurrenceOfFrequency,
                CreationUser = "admin",
                CreationDate = DateTime.Now,
                UpdatedUser = "admin",
                UpdatedDate = DateTime.Now
            };
            WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession().Save(schedule);
            return schedule.PaymentScheduleID;
        }

        /// <summary>
        /// Licences made through the licence strategy and linked to the contract; their links' IDs.
        /// </summary>
        private static int[] LicenseContracts(Contract contract, params string[] names)
        {
            var strategy = WebHost.Resolve<LicenseEditPersistenceStrategy>();
            XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            return names.Select(name =>
            {
                LicenseEditModel license = strategy.LoadEmpty(1);
                license.Name = name;
                license.Contracts.Added.Add(new ContractPaymentTreeListModel { ContractID = contract.ContractID });
                strategy.Save(license);
                return session.Query<SoftwareLicenseContract>().Single(c => c.SoftwareLicenseID == license.SoftwareLicenseID).SoftwareLicenseContractID;
            }).ToArray();
        }

        /// <summary>
        /// Assets linked to the contract, stored directly: no job in the build makes assets; their links' IDs.
        /// </summary>
        private static int[] AssetContracts(Contract contract, params string[] names)
        {
            XpoSession session = WebHost.Resolve<IComplianceDatabaseLayer>().GetXpoSession();
            return names.Select(name =>
            {
                var asset = new Asset { ShortDescription = name };
                session.Save(asset);
                var link = new AssetContract { AssetID = asset.AssetID, ContractID = contract.ContractID };
                session.Save(link);
                return link.AssetContractID;
            }).ToArray();
        }
    }
}
