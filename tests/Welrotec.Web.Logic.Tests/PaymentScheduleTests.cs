/*
 * Integration tests for payment schedules and their installments. A schedule is created through
 * CreatePaymentScheduleModel and edited through PaymentScheduleEditModel, whose ListChanges
 * collections carry added, updated and removed installments, licences and assets. Installments are
 * paid, cancelled and listed as due, and the drop-down lookups offer frequencies and years.
 * Contracts, schedules and assets are stored directly in the XPO session, licences go through the
 * licence strategy, and Quarters generates installments that are saved through the schedule
 * strategy. Assertions on installments filter by the schedule ID of their own test.
 */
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
        public void APaymentScheduleIsCreatedForItsContractAndEditedWithItsInstallmentsHistoryLicencesAndAssets()
        {
            // The ID is declared outside both requests so that the second request, as another
            // operator, edits the same schedule.
            int id;
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var schedules = WebHost.Resolve<ILogic>().PaymentSchedules;
                Contract contract = NewContract("Created schedule contract");
                int[] licenseContracts = LicenseContracts(contract, "Created schedule licence A", "Created schedule licence B");
                int[] assetContracts = AssetContracts(contract, "Created schedule asset A", "Created schedule asset B");
                var create = new CreatePaymentScheduleModel();
                // The model is prepared for the contract before the name, count and start are set.
                // Four installments are expected to be laid out quarterly from the first of
                // January.
                schedules.SetupCreatePaymentScheduleModel(create, contract.ContractID);
                create.PaymentScheduleName = "Created schedule";
                create.NoOfInstallments = 4;
                create.StartDate = new DateTime(2026, 1, 1);
                id = schedules.CreatePaymentSchedule(create);

                PaymentScheduleEditModel schedule = schedules.GetPaymentScheduleForEdit(id);
                schedule.Notes = "Renewed";
                schedule.Licenses.Added.AddRange(licenseContracts);
                schedule.Assets.Added.AddRange(assetContracts.Select(a => new PaymentScheduleAssetEditModel { AssetContractId = a }));
                // The returned changes drop the last of the four installments before anything is
                // saved. The count with those changes is already 3.
                schedule.Installments = schedules.DeletePaymentScheduleLastInstallment(id, schedule.Installments);
                Assert.Equal(3, schedules.GetPaymentScheduleInstallments(id, schedule.Installments).Count());
                schedules.SavePaymentSchedule(schedule);

                var noChanges = new ListChanges<int, PaymentScheduleInstallmentModel>();
                // With empty changes only stored rows count, so the latest period end shows the
                // deletion was saved. Three quarters from January end on the last day of
                // September, and EndDate follows the last stored installment.
                Assert.Equal(new DateTime(2026, 9, 30), schedules.GetPaymentScheduleInstallments(id, noChanges).Max(i => i.PeriodEndDate));
                Assert.Equal("Renewed", schedules.GetPaymentScheduleForEdit(id).Notes);
                Assert.Equal(new DateTime(2026, 9, 30), schedules.GetPaymentScheduleForEdit(id).EndDate);
                // Empty ListChanges show only the stored licence and asset links. The names are
                // sorted because the return order is not asserted.
                Assert.Equal(new[] { "Created schedule licence A", "Created schedule licence B" }, schedules.GetLicensesForPaymentSchedule(id, new ListChanges<int>()).Select(l => l.LicenseName).OrderBy(n => n));
                Assert.Equal(new[] { "Created schedule asset A", "Created schedule asset B" }, schedules.GetAssetsForPaymentSchedule(id, new ListChanges<int, PaymentScheduleAssetEditModel>()).Select(a => a.Description).OrderBy(n => n));
            }
            // The clerk holds only the modify right. The history below attributes each save to the
            // operator of its request.
            using (WebHost.BeginRequest("clerk", "CMLicenses_modify"))
            {
                var schedules = WebHost.Resolve<ILogic>().PaymentSchedules;
                PaymentScheduleEditModel schedule = schedules.GetPaymentScheduleForEdit(id);
                schedule.Notes = "Renewed twice";
                // The buyout cost is replaced with a new amount under the existing rate ID, so
                // only the amount changes.
                schedule.BuyoutCost = new CurrencyModel(1500m, schedule.BuyoutCost.RateID);
                schedules.SavePaymentSchedule(schedule);
                // The first history entry records the creation. Notes changes are logged as
                // "Comment" entries with the Updated action, one per save with new notes, each
                // carrying the login of its operator.
                Assert.Equal("Created", schedules.GetPaymentScheduleHistory(id).First().Action);
                Assert.Equal(new[] { "Updated: Renewed by admin", "Updated: Renewed twice by clerk" }, schedules.GetPaymentScheduleHistory(id).Where(h => h.PropertyName == "Comment").Select(h => h.Action + ": " + h.NewValue + " by " + h.OperatorLogin));
                Assert.Equal("clerk", schedules.GetPaymentScheduleHistory(id).Single(h => h.PropertyName == "BuyoutCost").OperatorLogin);
                Assert.Equal("clerk", schedules.GetPaymentScheduleForEdit(id).LastUpdatedBy);
            }
        }

        [Fact]
        public void AnInstallmentIsSetUpAfterTheLastAndTheContractsLicencesAndAssetsAreFound()
        {
            using (WebHost.BeginRequest("admin", "CMLicenses_create", "CMLicenses_modify"))
            {
                var schedules = WebHost.Resolve<ILogic>().PaymentSchedules;
                Contract contract = NewContract("Set up installment contract");
                LicenseContracts(contract, "Found licence A", "Found licence B");
                int[] assetContracts = AssetContracts(contract, "Found asset A", "Found asset B");
                // Two quarterly installments from January cover January to March and April to
                // June, each budgeted at 100.
                int id = ScheduleWithInstallments(contract, new DateTime(2027, 1, 1), 2);
                var changes = new ListChanges<int, PaymentScheduleInstallmentModel>();
                var assetChanges = new ListChanges<int, PaymentScheduleAssetEditModel>();
                assetChanges.Added.Add(new PaymentScheduleAssetEditModel { AssetContractId = assetContracts[1], CoverageStartDate = new DateTime(2027, 2, 1) });

                // The new installment follows the last stored one. That one starts in April, so
                // three months later gives July, and the budget of 100 is carried over from the
                // existing installments.
                PaymentScheduleInstallmentEditModel next = schedules.SetupInstallmentEditModelForCreation(id, (int)PaymentScheduleFrequency.Every3Months, new DateTime(2027, 1, 1), changes);
                // The search text is in lowercase and matches both assets, so the search ignores
                // case and matches part of the description.
                PaymentScheduleAssetSearchModel[] assets = schedules.SearchForContractRelatedAssets("found asset", contract.ContractID).ToArray();

                Assert.Equal(new DateTime(2027, 7, 1), next.InstallmentPeriodStartDate);
                Assert.Equal(100m, next.BudgetedAmount.Value);
                Assert.Equal(100m, schedules.GetPaymentScheduleInstallmentForEdit(InstallmentIDs(id).First(), id, changes).BudgetedAmount.Value);
                Assert.Equal(new[] { "Found licence A" }, schedules.SearchForContractRelatedLicenses("licence a", contract.ContractID).Select(l => l.LicenseName));
                Assert.Equal(new[] { "Found asset A", "Found asset B" }, assets.Select(a => a.Description));
                // The coverage start comes from the pending added change for that asset's contract
                // link, not from stored data, since nothing has been saved for it.
                Assert.Equal(new DateTime(2027, 2, 1), schedules.SetUpPaymentScheduleAssetEditModel(id, assets[1].AssetID, assetChanges).CoverageStartDate);
            }
        }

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
                // Three quarters from January are added in one save, so the end date is the last
                // day of September.
                schedule.Installments.Added.AddRange(Quarters(id, new DateTime(2025, 1, 1), 3));
                schedule.Licenses.Added.AddRange(licenseContracts);
                schedule.Assets.Added.AddRange(assetContracts.Select(a => new PaymentScheduleAssetEditModel { AssetContractId = a, CoverageStartDate = new DateTime(2025, 1, 1) }));
                strategy.Save(schedule);

                PaymentScheduleEditModel loaded = strategy.Load(id);
                Assert.Equal("Paid by finance", loaded.Notes);
                Assert.Equal("Schedule update contract", loaded.ContractName);
                Assert.Equal(new DateTime(2025, 9, 30), loaded.EndDate);
                // The licences are read back through the payments-due list, which can repeat a
                // licence for each installment; hence Distinct before sorting.
                Assert.Equal(new[] { "Schedule licence A", "Schedule licence B" }, WebHost.Resolve<ILogic>().Installments.GetAllLicensesPaymentsDue()
                    .Where(l => l.PaymentScheduleID == id).Select(l => l.LicenseName).Distinct().OrderBy(n => n));
                // The asset links are stored by link ID and sorted, so they compare with the IDs
                // returned by AssetContracts.
                Assert.Equal(assetContracts, layer.AssetContractPaymentSchedule.GetAllByPaymentScheduleID(id).Select(a => a.AssetContractID).OrderBy(a => a));

                int last = InstallmentIDs(id).Last();
                // The last installment is removed by its InstallmentId, and one licence link is
                // removed in the same save. Without it the end date moves back to the last day of
                // June.
                loaded.Installments.Removed.Add(new PaymentScheduleInstallmentModel { InstallmentId = last, PaymentScheduleID = id });
                loaded.Licenses.Removed.Add(licenseContracts[0]);
                strategy.Save(loaded);
                Assert.Equal(new[] { "Schedule licence B" }, WebHost.Resolve<ILogic>().PaymentSchedules.GetLicensesForPaymentSchedule(id, new ListChanges<int>()).Select(l => l.LicenseName));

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
                // The actual amount is given without a rate ID, and after saving a rate ID is
                // expected to be filled in.
                installment.ActualAmount = new CurrencyModel(250m, null);
                installments.SaveInstallment(installment);

                // Both calls take arrays of installment IDs. The statuses below are expected as 1
                // for the completed one, 3 for the cancelled one and 2, as Quarters sets it, for
                // the untouched one, in the order of ids. The completed one also gets a
                // PaymentDate.
                installments.CompletePayment(new[] { ids[0] });
                installments.CancelPayment(new[] { ids[1] });

                InstallmentEditModel paid = installments.GetInstallmentForEdit(ids[0]);
                Assert.Equal("Invoice 42", paid.Notes);
                Assert.Equal(250m, paid.ActualAmount.Value);
                Assert.NotNull(paid.ActualAmount.RateID);
                Assert.Equal(new[] { 1, 3, 2 }, installments.GetAllInstallments().Where(i => i.PaymentScheduleID == id).Select(i => i.InstallmentStatus));
                Assert.NotNull(paid.PaymentDate);
                // The years are offered as strings taken from the installments' dates.
                Assert.Contains("2031", installments.GetAllPaymentScheduleYears().Select(y => y.YearField));
            }
        }

        [Fact]
        public void ThePaymentScheduleDropDownsOfferTheFrequenciesAndTheInstallmentYears()
        {
            using (WebHost.BeginRequest("admin"))
            {
                // Three quarters starting in July run into January of the next year, so both years
                // appear, newest first, in the year lookup.
                ScheduleWithInstallments("Drop-down contract", new DateTime(2040, 7, 1), 3);

                IList<KeyValuePair<object, string>> periods = WebHost.Resolve<PaymentSchedulePeriodTypesRangeLookupStrategy>().Lookup();
                IList<KeyValuePair<object, string>> years = WebHost.Resolve<PaymentScheduleInstallmentYearLookupStrategy>().Lookup(null);

                Assert.Contains(periods, p => (int)p.Key == (int)PaymentScheduleFrequency.Every3Months && p.Value == "Every 3 months");
                // The frequency list leaves out the yearly period type.
                Assert.DoesNotContain(periods, p => (int)p.Key == PeriodType.Year);
                Assert.Equal(new object[] { 2041, 2040 }, years.Select(y => y.Key).Where(y => (int)y >= 2040));
            }
        }

        [Fact]
        public void AScheduleIsLaidOutInInstallmentsOfItsFrequencyOverItsPeriod()
        {
            using (WebHost.BeginRequest("admin"))
            {
                var schedules = WebHost.Resolve<ILogic>().PaymentSchedules;
                Contract contract = NewContract("Laid out contract");
                var quarterly = new CreatePaymentScheduleModel();
                schedules.SetupCreatePaymentScheduleModel(quarterly, contract.ContractID);
                quarterly.StartDate = new DateTime(2028, 1, 1);
                quarterly.NoOfInstallments = 4;
                var maintenance = new CreatePaymentScheduleModel();
                schedules.SetupCreatePaymentScheduleModel(maintenance, contract.ContractID);
                // A maintenance agreement is laid out in yearly installments, each due on the last
                // day of its period. The default quarterly schedule is due on the first day of
                // each period.
                maintenance.PaymentScheduleTypeId = (int)PaymentScheduleType.MaintenanceAgreement;
                maintenance.StartDate = new DateTime(2028, 1, 1);
                maintenance.NoOfInstallments = 2;

                var changes = new ListChanges<int, PaymentScheduleInstallmentModel>();
                // CreatePaymentSchedule lays out the installments itself from the start and count,
                // with no installments passed in.
                var quarters = schedules.GetPaymentScheduleInstallments(schedules.CreatePaymentSchedule(quarterly), changes).ToList();
                int maintenanceID = schedules.CreatePaymentSchedule(maintenance);
                var years = schedules.GetPaymentScheduleInstallments(maintenanceID, changes).ToList();

                Assert.Equal(new DateTime?[] { new DateTime(2028, 1, 1), new DateTime(2028, 4, 1), new DateTime(2028, 7, 1), new DateTime(2028, 10, 1) }, quarters.Select(i => i.PeriodStartDate));
                Assert.Equal(new DateTime?[] { new DateTime(2028, 3, 31), new DateTime(2028, 6, 30), new DateTime(2028, 9, 30), new DateTime(2028, 12, 31) }, quarters.Select(i => i.PeriodEndDate));
                Assert.Equal(quarters.Select(i => i.PeriodStartDate), quarters.Select(i => i.DueDate));
                Assert.Equal(new DateTime?[] { new DateTime(2028, 12, 31), new DateTime(2029, 12, 31) }, years.Select(i => i.DueDate));
                // Two yearly installments from January end on the last day of the next year, which
                // becomes the schedule's EndDate.
                Assert.Equal(new DateTime(2029, 12, 31), schedules.GetPaymentScheduleForEdit(maintenanceID).EndDate);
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
                // The query is evaluated again on each call, so the second check sees the state
                // after the payments. All three installments are due at first, and completing one
                // and cancelling another leaves only the middle one.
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
            // The contract name also gives the schedule its name, with " schedule" appended by the
            // overload below.
            return ScheduleWithInstallments(NewContract(contractName), start, count);
        }

        private static int ScheduleWithInstallments(Contract contract, DateTime start, int count)
        {
            var strategy = WebHost.Resolve<PaymentSchedulePersistenceStrategy>();
            // The schedule row is stored directly, then loaded and saved through the strategy, so
            // the installments are written the same way an operator's edit writes them.
            int id = NewSchedule(contract, contract.ContractName + " schedule");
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
            // For the second installment (i = 1) from the first of January, the period runs from
            // the first of April to the day before the first of July, the thirtieth of June, and
            // is due on its first day. Every installment has status 2, is obligated and is
            // budgeted at 100. ToList fixes the list of models.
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
            // The IDs come in the order GetAllInstallments returns them, and the tests take the
            // first one as the earliest installment and the last one as the latest.
            return WebHost.Resolve<ILogic>().Installments.GetAllInstallments().Where(i => i.PaymentScheduleID == paymentScheduleID).Select(i => i.PaymentScheduleDetailID).ToArray();
        }

        /// <summary>
        /// A contract, stored directly: no job in the build makes contracts yet.
        /// </summary>
        private static Contract NewContract(string name)
        {
            // The contract number is built from the name, so tests with different contract names
            // get different numbers.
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
            // The schedule is quarterly and created and updated by admin, matching the quarterly
            // installments Quarters adds.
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
                // Each licence is saved with one link to the contract. Single then finds that
                // link's ID and throws unless the licence has exactly one link.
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
                // Each asset is saved before its link so that the link has the AssetID, and each
                // link joins one asset to the contract.
                var asset = new Asset { ShortDescription = name };
                session.Save(asset);
                var link = new AssetContract { AssetID = asset.AssetID, ContractID = contract.ContractID };
                session.Save(link);
                return link.AssetContractID;
            }).ToArray();
        }
    }
}
