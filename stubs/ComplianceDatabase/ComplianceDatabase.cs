// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): creates the store once, with the reference rows of ComplianceDatabase.json,
// and registers the database's views, table functions and stored procedures with XpoSession. Each
// computes its answer from the stored rows. The partial files beside this one hold them by area.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using DevExpress.Data.Filtering;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;
using Newtonsoft.Json.Linq;
using Welrotec.Web.Data.ViewModels;

namespace GalveTix.Compliance.Database.Impl.API
{
    public static partial class ComplianceDatabase
    {
        private static readonly object s_Lock = new object();
        private static bool s_Created;

        /// <summary>
        /// Creates the store, once per process.
        /// </summary>
        public static void EnsureCreated()
        {
            lock (s_Lock)
            {
                if (s_Created)
                {
                    return;
                }
                s_Created = true;
                RegisterSettings();
                RegisterVendors();
                RegisterContracts();
                RegisterEnterpriseGroups();
                RegisterAccounts();
                RegisterRoles();
                RegisterCustomProperties();
                RegisterLicenses();
                RegisterLicenseEdit();
                RegisterPointsRules();
                RegisterApplicationEdit();
                RegisterComputers();
                RegisterComputerRelations();
                RegisterApplications();
                RegisterApplicationRelations();
                RegisterSites();
                RegisterDocuments();
                RegisterPaymentSchedules();
                RegisterDevices();
                RegisterPurchases();
                RegisterAssets();
                RegisterOracleInstances();
                RegisterEvidence();
                RegisterDataInputs();
                RegisterBeacons();
                RegisterIMSettings();
                RegisterCurrencies();
                RegisterUsers();
                RegisterSap();
                RegisterManagement();
                RegisterReports();
                RegisterSystemHealth();
                Seed(new XpoSession());
            }
        }

        /// <summary>
        /// The ID of the operator signed in to the current request, as the database takes it from the connection's context; null where none is.
        /// </summary>
        internal static int? CurrentOperatorID(XpoSession session)
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.User == null)
            {
                return null;
            }
            string login = context.User.Identity.Name;
            return session.Query<ComplianceOperator>().Where(o => o.OperatorLogin == login).Select(o => (int?)o.ComplianceOperatorID).FirstOrDefault();
        }

        /// <summary>
        /// A procedure's argument as its value: the value of an OperandValue, else the argument itself.
        /// </summary>
        private static object ArgumentValue(object argument)
        {
            return argument is OperandValue ? ((OperandValue)argument).Value : argument;
        }

        /// <summary>
        /// The IDs of a list that a procedure takes as text, parted by the separators (by commas where none are given); none where there is no list.
        /// </summary>
        private static int[] IDsOf(object list, params char[] separators)
        {
            return Convert.ToString(list, CultureInfo.InvariantCulture).Split(separators.Length == 0 ? new[] { ',' } : separators, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => Int32.Parse(id, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// The alerts that the filter takes, as the dbo.GetAlertsBy... procedures read as rows give them: oldest first, with
        /// their type's name and their message (null where the alert has no argument for it).
        /// </summary>
        private static List<IDictionary<string, object>> AlertRows(XpoSession session, Expression<Func<Alert, bool>> which)
        {
            Dictionary<int, AlertType> types = session.Query<AlertType>().ToDictionary(t => t.AlertTypeID);
            return session.Query<Alert>().Where(which).OrderBy(a => a.AlertID).ToList()
                .Select(a =>
                {
                    AlertType type;
                    types.TryGetValue(a.AlertTypeID, out type);
                    return (IDictionary<string, object>)new Dictionary<string, object>
                    {
                        { "AlertID", a.AlertID },
                        { "AlertTypeID", a.AlertTypeID },
                        { "AlertTypeName", type != null ? type.Name : null },
                        { "AlertMessage", type != null && type.Message != null && a.MessageArgument != null ? String.Format(type.Message, a.MessageArgument) : null },
                        { "Ignored", a.Ignored },
                        { "CreationDate", a.CreationDate }
                    };
                }).ToList();
        }

        /// <summary>
        /// The changes of the history that the filter takes, as the history grids read them: each with what the grid
        /// shows of every change, and what <paramref name="setRow"/> takes of it for the grid's own columns (the ID of its row).
        /// </summary>
        private static List<T> HistoryRows<T>(XpoSession session, Expression<Func<ComplianceHistory, bool>> which, Action<T, ComplianceHistory> setRow) where T : ComplianceHistoryI18N, new()
        {
            return session.Query<ComplianceHistory>().Where(which).ToList().Select(h =>
            {
                var row = new T
                {
                    ComplianceHistoryID = h.ComplianceHistoryID,
                    HistoryDate = h.HistoryDate,
                    OperatorLogin = h.OperatorLogin,
                    Action = h.Action,
                    PropertyName = h.PropertyName,
                    OldValue = h.OldValue,
                    NewValue = h.NewValue
                };
                setRow(row, h);
                return row;
            }).ToList();
        }

        private static void Seed(XpoSession session)
        {
            using (Stream stream = typeof(ComplianceDatabase).Assembly.GetManifestResourceStream("GalveTix.Compliance.Database.Impl.ComplianceDatabase.json"))
            using (var reader = new StreamReader(stream))
            {
                foreach (JProperty table in JObject.Parse(reader.ReadToEnd()).Properties())
                {
                    Type entityType = typeof(IComplianceDatabaseLayer).Assembly.GetType("GalveTix.Compliance.Database.API." + table.Name, true);
                    foreach (JToken row in table.Value)
                    {
                        session.Save(row.ToObject(entityType));
                    }
                }
            }
        }
    }
}
