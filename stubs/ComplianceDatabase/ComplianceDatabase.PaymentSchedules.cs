// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the views, table functions and stored procedures of payment schedules
// and their installments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GalveTix.Compliance;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.PaymentSchedules;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private const int c_PaidStatusID = 1;

        private static void RegisterPaymentSchedules()
        {
            XpoSession.RegisterView(session => PaymentScheduleInfo(session));
            XpoSession.RegisterView(session => InstallmentRows<InstallmentListModel>(session));
            XpoSession.RegisterView(session => InstallmentRows<InstallmentDueListModel>(session));
            XpoSession.RegisterView(session => InstallmentLicenseRows(session));
            XpoSession.RegisterView(session => PaymentScheduleHistory(session));
            XpoSession.RegisterUpdateTrigger<PaymentSchedule>(RecordPaymentScheduleChanges);
            XpoSession.RegisterView(session => LicenseContracts(session).Select(l => new PaymentScheduleLicenseSearchModel
            {
                ContractID = l.Item1.ContractID,
                SoftwareLicenseContractID = l.Item1.SoftwareLicenseContractID,
                SoftwareLicenseID = l.Item1.SoftwareLicenseID,
                LicenseName = l.Item2
            }));
            XpoSession.RegisterView(session => AssetContracts(session).Select(a => new PaymentScheduleAssetSearchModel
            {
                ContractId = a.Item1.ContractID,
                AssetContractId = a.Item1.AssetContractID,
                AssetID = a.Item1.AssetID,
                Description = a.Item2
            }));

            XpoSession.RegisterTableFunction("dbo.PaymentScheduleYearInfo", (session, args) =>
                session.Query<PaymentScheduleDetail>().ToList()
                    .Select(d => d.DueDateNullable ?? d.PeriodStartDate)
                    .Where(d => d.HasValue)
                    .Select(d => d.Value.Year)
                    .Distinct()
                    .OrderBy(y => y)
                    .Select(y => new PaymentScheduleYear { YearField = y.ToString(CultureInfo.InvariantCulture) }));
            XpoSession.RegisterTableFunction("dbo.Grid_PaymentScheduleInstallmentListByPaymentSchedule", (session, args) =>
                PaymentScheduleInstallments(session, Convert.ToInt32(args[0]), (string)args[1]));
            XpoSession.RegisterTableFunction("dbo.Grid_LicensesByPaymentScheduleID", (session, args) =>
                PaymentScheduleLicenses(session, (int?)args[0], (ListChanges<int>)args[1]));
            XpoSession.RegisterTableFunction("dbo.Grid_AssetsByPaymentScheduleID", (session, args) =>
                PaymentScheduleAssets(session, (int?)args[0], (ListChanges<int, PaymentScheduleAssetEditModel>)args[1]));

            XpoSession.RegisterProcedure("dbo.PaymentScheduleDetailUpdatePaymentStatusByIDs", (session, args) =>
            {
                var ids = new HashSet<int>(IDsOf(args[0]));
                int status = Convert.ToInt32(args[1]);
                foreach (PaymentScheduleDetail detail in session.Query<PaymentScheduleDetail>().Where(d => ids.Contains(d.PaymentScheduleDetailID)).ToList())
                {
                    detail.PaymentScheduleDetailPaymentStatusID = status;
                    detail.PaymentDateNullable = status == c_PaidStatusID ? (DateTime?)Convert.ToDateTime(args[2]) : detail.PaymentDateNullable;
                }
                return null;
            });
            XpoSession.RegisterProcedure("dbo.PaymentScheduleDetailUpdateObligatedByID", (session, args) =>
            {
                int id = Convert.ToInt32(args[0]);
                foreach (PaymentScheduleDetail detail in session.Query<PaymentScheduleDetail>().Where(d => d.PaymentScheduleDetailID == id).ToList())
                {
                    detail.Obligated = Convert.ToBoolean(args[1]);
                }
                return null;
            });
        }

        /// <summary>
        /// The payment schedules with their contracts.
        /// </summary>
        private static IEnumerable<PaymentScheduleInfoModel> PaymentScheduleInfo(XpoSession session)
        {
            var contracts = session.Query<Contract>().ToList().ToDictionary(c => c.ContractID);
            return session.Query<PaymentSchedule>().ToList().Select(p =>
            {
                Contract contract;
                contracts.TryGetValue(p.ContractID, out contract);
                return new PaymentScheduleInfoModel
                {
                    PaymentScheduleId = p.PaymentScheduleID,
                    PaymentScheduleTypeID = p.PaymentScheduleTypeID,
                    PaymentScheduleName = p.Description,
                    ContractId = p.ContractID,
                    ContractName = contract == null ? null : contract.ContractName,
                    ContractTypeID = contract == null ? 0 : contract.ContractTypeID,
                    ContractStatusID = contract == null ? 0 : contract.ContractStatusID ?? 0,
                    IncludeNewAssetsAndLicenses = p.IncludeNewAssetsAndLicenses,
                    Comment = p.Comment,
                    CreationUser = p.CreationUser,
                    CreationDate = p.CreationDate.GetValueOrDefault(),
                    UpdatedUser = p.UpdatedUser,
                    UpdatedDate = p.UpdatedDate.GetValueOrDefault(),
                    LeaseNumber = p.LeaseNumber,
                    LeaseTerminationDate = p.LeaseTerminationDate,
                    LeaseTerminationReason = p.LeaseTerminationReason,
                    PaymentScheduleCategoryID = p.PaymentScheduleCategoryID,
                    PaymentScheduleTermID = p.PaymentScheduleTermID,
                    PeriodTypeID = p.PeriodTypeID,
                    StartDate = p.StartDate,
                    EndDate = p.EndDate,
                    BuyoutCost = p.BuyoutCost,
                    BuyoutCostRateID = p.BuyoutCostRateID
                };
            }).ToList();
        }

        /// <summary>
        /// The installments of all payment schedules, with their schedules' and contracts' names, by due date.
        /// </summary>
        private static IEnumerable<T> InstallmentRows<T>(XpoSession session) where T : InstallmentListModel, new()
        {
            var schedules = PaymentScheduleInfo(session).ToDictionary(p => p.PaymentScheduleId);
            return session.Query<PaymentScheduleDetail>().ToList().Select(d =>
            {
                PaymentScheduleInfoModel schedule;
                schedules.TryGetValue(d.PaymentScheduleID, out schedule);
                return new T
                {
                    PaymentScheduleDetailID = d.PaymentScheduleDetailID,
                    PaymentScheduleID = d.PaymentScheduleID,
                    PaymentScheduleName = schedule == null ? null : schedule.PaymentScheduleName,
                    ContractName = schedule == null ? null : schedule.ContractName,
                    Installment = d.PeriodCovered,
                    DueDate = d.DueDateNullable,
                    PaymentDate = d.PaymentDateNullable,
                    InstallmentStatus = d.PaymentScheduleDetailPaymentStatusID,
                    ActualAmount = d.ActualAmountNullable
                };
            }).OrderBy(r => r.DueDate).ThenBy(r => r.PaymentScheduleDetailID).ToList();
        }

        /// <summary>
        /// The installments of the payment schedules, once for each licence that the schedule covers.
        /// </summary>
        private static IEnumerable<InstallmentLicenseListModel> InstallmentLicenseRows(XpoSession session)
        {
            var licenseContracts = LicenseContracts(session).ToDictionary(l => l.Item1.SoftwareLicenseContractID);
            var links = session.Query<SoftwareLicenseContractPaymentSchedule>().ToList();
            return InstallmentRows<InstallmentListModel>(session)
                .SelectMany(i => links.Where(l => l.PaymentScheduleID == i.PaymentScheduleID && licenseContracts.ContainsKey(l.SoftwareLicenseContractID))
                    .Select(l => new InstallmentLicenseListModel
                    {
                        PaymentScheduleDetailID = i.PaymentScheduleDetailID,
                        PaymentScheduleID = i.PaymentScheduleID,
                        PaymentScheduleName = i.PaymentScheduleName,
                        ContractName = i.ContractName,
                        Installment = i.Installment,
                        DueDate = i.DueDate,
                        PaymentDate = i.PaymentDate,
                        InstallmentStatus = i.InstallmentStatus,
                        ActualAmount = i.ActualAmount,
                        SoftwareLicenseID = licenseContracts[l.SoftwareLicenseContractID].Item1.SoftwareLicenseID,
                        LicenseName = licenseContracts[l.SoftwareLicenseContractID].Item2
                    }))
                .ToList();
        }

        /// <summary>
        /// The history of the payment schedules: their creation, as their rows record it, and the changes written to
        /// the history table.
        /// </summary>
        private static IEnumerable<PaymentScheduleHistoryListModel> PaymentScheduleHistory(XpoSession session)
        {
            var rows = new List<PaymentScheduleHistoryListModel>();
            foreach (PaymentSchedule schedule in session.Query<PaymentSchedule>().Where(s => s.CreationDate.HasValue).ToList())
            {
                rows.Add(new PaymentScheduleHistoryListModel { PaymentScheduleID = schedule.PaymentScheduleID, HistoryDate = schedule.CreationDate.Value, OperatorLogin = schedule.CreationUser, Action = "Created" });
            }
            rows.AddRange(HistoryRows<PaymentScheduleHistoryListModel>(session, h => h.ObjectType == "PaymentSchedule", (row, h) => row.PaymentScheduleID = h.ObjectID));
            return rows.OrderBy(h => h.HistoryDate).ToList();
        }

        /// <summary>
        /// The payment schedule's update trigger: the row's last update is by the operator of the connection's context
        /// (the one signed in to the request); each changed column, but for the update's own user and date, is written
        /// to the history table with its old and new value, by that operator.
        /// </summary>
        private static void RecordPaymentScheduleChanges(XpoSession session, PaymentSchedule before, PaymentSchedule after)
        {
            after.UpdatedUser = ComplianceIdentity.UserName ?? after.UpdatedUser;
            foreach (PropertyInfo column in typeof(PaymentSchedule).GetProperties().Where(p => p.DeclaringType == typeof(PaymentSchedule) && p.Name != "UpdatedUser" && p.Name != "UpdatedDate"))
            {
                object oldValue = column.GetValue(before);
                object newValue = column.GetValue(after);
                if (!Equals(oldValue, newValue))
                {
                    session.Save(new ComplianceHistory
                    {
                        ObjectType = "PaymentSchedule",
                        ObjectID = after.PaymentScheduleID,
                        Action = "Updated",
                        PropertyName = column.Name,
                        OldValue = oldValue == null ? null : Convert.ToString(oldValue),
                        NewValue = newValue == null ? null : Convert.ToString(newValue),
                        HistoryDate = after.UpdatedDate ?? DateTime.Now,
                        OperatorLogin = after.UpdatedUser
                    });
                }
            }
        }

        /// <summary>
        /// The stored installments of the payment schedule with the unsaved changes of its grid applied: the added
        /// and updated rows take the place of the stored ones with their keys, the removed ones are left out.
        /// </summary>
        private static IEnumerable<PaymentScheduleInstallmentModel> PaymentScheduleInstallments(XpoSession session, int paymentScheduleID, string changesXml)
        {
            var rows = session.Query<PaymentScheduleDetail>().Where(d => d.PaymentScheduleID == paymentScheduleID).ToList().Select(d => new PaymentScheduleInstallmentModel
            {
                InstallmentId = d.PaymentScheduleDetailID,
                PaymentScheduleID = d.PaymentScheduleID,
                Installment = d.PeriodCovered,
                InstallmentResourceName = d.PeriodCoveredResourceName,
                InstallmentResourceParameters = d.PeriodCoveredResourceParameters,
                PeriodStartDate = d.PeriodStartDate,
                PeriodEndDate = d.PeriodEndDate,
                DueDate = d.DueDateNullable,
                PaymentDate = d.PaymentDateNullable,
                InstallmentStatus = d.PaymentScheduleDetailPaymentStatusID,
                Obligated = d.Obligated,
                InstallmentNotes = d.Notes,
                Quantity = d.Quantity,
                ActualAmountValue = d.ActualAmountNullable,
                ActualAmountRateID = d.ActualAmountRateIDNullable,
                BudgetedAmountValue = d.BudgetedAmountNullable,
                BudgetedAmountRateID = d.BudgetedAmountRateIDNullable,
                EstimatedAmountValue = d.EstimatedAmountNullable,
                EstimatedAmountRateID = d.EstimatedAmountRateIDNullable,
                UnitPriceValue = d.UnitPriceNullable,
                UnitPriceRateID = d.UnitPriceRateIDNullable,
                SoftwareAssuranceUnitPriceValue = d.SoftwareAssuranceUnitPriceNullable,
                SoftwareAssuranceUnitPriceRateID = d.SoftwareAssuranceUnitPriceRateIDNullable
            }).ToList();
            if (!String.IsNullOrWhiteSpace(changesXml))
            {
                foreach (XElement change in XElement.Parse(changesXml).Elements())
                {
                    PaymentScheduleInstallmentModel row = RowFromAttributes<PaymentScheduleInstallmentModel>(change);
                    rows.RemoveAll(r => r.InstallmentId == row.InstallmentId && (row.InstallmentId != 0 || change.Name.LocalName == "removed"));
                    if (change.Name.LocalName != "removed")
                    {
                        rows.Add(row);
                    }
                }
            }
            return rows.OrderBy(r => r.PeriodStartDate).ToList();
        }

        /// <summary>
        /// A row whose public properties take the values of the element's attributes of their names.
        /// </summary>
        private static T RowFromAttributes<T>(XElement element) where T : new()
        {
            var row = new T();
            foreach (XAttribute attribute in element.Attributes())
            {
                PropertyInfo property = typeof(T).GetProperty(attribute.Name.LocalName);
                if (property != null && property.CanWrite)
                {
                    Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                    property.SetValue(row, Convert.ChangeType(attribute.Value, type, CultureInfo.InvariantCulture));
                }
            }
            return row;
        }

        /// <summary>
        /// The licences' links to contracts, each with its licence's name.
        /// </summary>
        private static IEnumerable<Tuple<SoftwareLicenseContract, string>> LicenseContracts(XpoSession session)
        {
            var names = session.Query<SoftwareLicense>().ToList().ToDictionary(l => l.SoftwareLicenseID, l => l.Name);
            return session.Query<SoftwareLicenseContract>().ToList()
                .Select(c => Tuple.Create(c, names.ContainsKey(c.SoftwareLicenseID) ? names[c.SoftwareLicenseID] : null))
                .ToList();
        }

        /// <summary>
        /// The assets' links to contracts, each with its asset's description.
        /// </summary>
        private static IEnumerable<Tuple<AssetContract, string>> AssetContracts(XpoSession session)
        {
            var names = session.Query<Asset>().ToList().ToDictionary(a => a.AssetID, a => a.ShortDescription);
            return session.Query<AssetContract>().ToList()
                .Select(c => Tuple.Create(c, names.ContainsKey(c.AssetID) ? names[c.AssetID] : null))
                .ToList();
        }

        /// <summary>
        /// The licences that the payment schedule covers, with the unsaved changes of its grid (licence contract links
        /// added and removed) applied.
        /// </summary>
        private static IEnumerable<PaymentScheduleLicenseListModel> PaymentScheduleLicenses(XpoSession session, int? paymentScheduleID, ListChanges<int> changes)
        {
            var linked = new HashSet<int>(session.Query<SoftwareLicenseContractPaymentSchedule>().Where(l => paymentScheduleID.HasValue && l.PaymentScheduleID == paymentScheduleID.Value).Select(l => l.SoftwareLicenseContractID));
            return LicenseContracts(session)
                .Where(l => (linked.Contains(l.Item1.SoftwareLicenseContractID) || changes.Added.Contains(l.Item1.SoftwareLicenseContractID)) && !changes.Removed.Contains(l.Item1.SoftwareLicenseContractID))
                .Select(l => new PaymentScheduleLicenseListModel
                {
                    PaymentScheduleID = paymentScheduleID ?? 0,
                    SoftwareLicenseContractID = l.Item1.SoftwareLicenseContractID,
                    SoftwareLicenseID = l.Item1.SoftwareLicenseID,
                    LicenseName = l.Item2
                })
                .ToList();
        }

        /// <summary>
        /// The assets that the payment schedule covers, with their coverage, and with the unsaved changes of its grid
        /// applied: added and updated assets with the dates given, removed ones left out.
        /// </summary>
        private static IEnumerable<PaymentScheduleAssetListModel> PaymentScheduleAssets(XpoSession session, int? paymentScheduleID, ListChanges<int, PaymentScheduleAssetEditModel> changes)
        {
            var assets = AssetContracts(session).ToDictionary(a => a.Item1.AssetContractID);
            var rows = session.Query<AssetContractPaymentSchedule>().Where(a => paymentScheduleID.HasValue && a.PaymentScheduleID == paymentScheduleID.Value).ToList()
                .Where(a => assets.ContainsKey(a.AssetContractID))
                .Select(a => new PaymentScheduleAssetListModel
                {
                    PaymentScheduleID = a.PaymentScheduleID.Value,
                    AssetContractPaymentScheduleId = a.AssetContractPaymentScheduleID,
                    AssetContractId = a.AssetContractID,
                    AssetID = assets[a.AssetContractID].Item1.AssetID,
                    Description = assets[a.AssetContractID].Item2,
                    CoverageStartDate = a.ActiveStartDate,
                    CoverageEndDate = a.ActiveEndDateNullable
                }).ToList();
            foreach (PaymentScheduleAssetEditModel change in changes.Added.Concat(changes.Updated).Where(c => assets.ContainsKey(c.AssetContractId)))
            {
                PaymentScheduleAssetListModel existing = rows.FirstOrDefault(r => r.AssetContractId == change.AssetContractId);
                rows.Remove(existing);
                rows.Add(new PaymentScheduleAssetListModel
                {
                    PaymentScheduleID = paymentScheduleID ?? 0,
                    AssetContractPaymentScheduleId = existing == null ? change.AssetContractPaymentScheduleId : existing.AssetContractPaymentScheduleId,
                    AssetContractId = change.AssetContractId,
                    AssetID = assets[change.AssetContractId].Item1.AssetID,
                    Description = assets[change.AssetContractId].Item2,
                    CoverageStartDate = change.CoverageStartDate ?? (existing == null ? null : existing.CoverageStartDate),
                    CoverageEndDate = change.CoverageEndDate ?? (existing == null ? null : existing.CoverageEndDate)
                });
            }
            var removed = new HashSet<int>(changes.Removed.Select(r => r.AssetContractId));
            return rows.Where(r => !removed.Contains(r.AssetContractId)).ToList();
        }
    }
}
