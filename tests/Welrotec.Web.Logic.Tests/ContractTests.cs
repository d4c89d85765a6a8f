using System;
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;
using Xunit;

namespace Welrotec.Web.Logic.Tests
{
    public class ContractTests
    {
        private static readonly string[] s_Rights = { "CMContracts_create", "CMContracts_modify", "CMContracts_delete", "CMLicenses_create", "CMLicenses_modify" };

        [Fact]
        public void ContractsAreListedWithTheirExpiringTermsAndSearched()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var contracts = WebHost.Resolve<ILogic>().Contract;
                ContractEditModel support = NewContract("LS-1", "Listed Support", DateTime.Today.AddDays(10));
                ContractEditModel lease = NewContract("LS-2", "Listed Lease", null);
                contracts.SaveContract(support);
                contracts.SaveContract(lease);

                Assert.Equal(new[] { "Listed Support", "Listed Lease" }, contracts.GetAllContracts().Where(c => c.ContractNo.StartsWith("LS-")).Select(c => c.ContractName));
                Assert.Equal("General", contracts.GetAllContracts().Single(c => c.ContractID == lease.ContractId).ContractType);
                Assert.Contains(contracts.GetAllContractsWithExpiringTermsConditions(30), c => c.ContractID == support.ContractId && c.TermsConditionDescription == "Notice period");
                Assert.Equal(new[] { "Notice period" }, contracts.GetExpiringTermsConditionsForContract(support.ContractId, 30).Select(t => t.TermsConditionDescription));
                Assert.Equal(new[] { lease.ContractId }, contracts.SearchForContract("listed lease").Select(c => c.ContractId));
                Assert.Empty(contracts.SearchForContract("listed lease", lease.ContractId));
                Assert.Contains(contracts.SearchForContractsAndRelatedPaymentSchedules(null), n => n.TreeKey == "C" + support.ContractId && n.TreeLevel == 1);
            }
        }

        [Fact]
        public void AContractIsCreatedLoadedUpdatedAndDeletedWithItsHistory()
        {
            using (WebHost.BeginRequest("admin", s_Rights))
            {
                var strategy = WebHost.Resolve<ContractEditPersistenceStrategy>();
                ContractEditModel contract = strategy.LoadEmpty(ContractType.General);
                contract.ContractNo = "ED-1";
                contract.Description = "Edited Maintenance";
                contract.Status.Key = 1;
                contract.StartDate = new DateTime(2026, 1, 1);
                contract.ExpiryDate = new DateTime(2027, 1, 1);
                strategy.Save(contract);
                ContractEditModel second = strategy.LoadEmpty(ContractType.General);
                second.ContractNo = "ED-2";
                strategy.Save(second);

                ContractEditModel loaded = strategy.Load(contract.ContractId);
                loaded.Description = "Edited Support";
                loaded.Status.Key = 2;
                strategy.Save(loaded);

                var contracts = WebHost.Resolve<ILogic>().Contract;
                ContractEditModel saved = contracts.GetContractForEdit(contract.ContractId);
                Assert.Equal("Edited Support", saved.Description);
                Assert.Equal(2, saved.Status.Key);
                Assert.Equal(new DateTime(2027, 1, 1), saved.ExpiryDate);
                Assert.Equal("admin", saved.CreatedBy);
                Assert.False(saved.IsReadOnly);
                Assert.Equal(new[] { "Created", "Updated", "Updated" }, contracts.GetContractHistory(contract.ContractId).Select(h => h.Action));
                Assert.Equal(new[] { "ContractName", "ContractStatusID" }, contracts.GetContractHistory(contract.ContractId).Where(h => h.Action == "Updated").Select(h => h.PropertyName));

                Assert.Equal(2, contracts.DeleteContracts(new[] { contract.ContractId, second.ContractId }));

                Assert.DoesNotContain(contracts.GetAllContracts(), c => c.ContractID == contract.ContractId || c.ContractID == second.ContractId);
                Assert.Equal("Deleted", contracts.GetContractHistory(contract.ContractId).Last().Action);
            }
        }

        private static ContractEditModel NewContract(string number, string name, DateTime? termEnd)
        {
            ContractEditModel contract = WebHost.Resolve<ILogic>().Contract.GetEmptyContractForEdit(ContractType.General);
            contract.ContractNo = number;
            contract.Description = name;
            if (termEnd.HasValue)
            {
                contract.TermsConditions.Added.Add(new TermsConditionEditModel { TermsConditionDescription = "Notice period", EndDate = termEnd });
            }
            return contract;
        }
    }
}
