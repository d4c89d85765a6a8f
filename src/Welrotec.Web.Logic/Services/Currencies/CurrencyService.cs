/*
 * Manages customer currencies and their exchange-rate snapshots for editing screens. It lists
 * currencies, builds dropdowns, loads and saves currency edit models, and lists, edits, saves and
 * deletes rate snapshots. It also assembles the currency editor view from the rates of a single
 * snapshot. Reads go through XPO Session queries and named stored procedures, and writes go
 * through the tables exposed by DatabaseLayer. GetModelForEdit always finishes by calling
 * SetupModelForEdit. Saving a new currency seeds a rate for it in every existing snapshot.
 * Snapshot saves and deletes run inside session transactions, and both kinds of save invalidate
 * the server-scope "Currency" cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using Welrotec.Common.Logging;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.CurrencyEditor;
using GalveTix.Compliance;
using GalveTix.Compliance.Data.API;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;



namespace Welrotec.Web.Logic.Services.Currencies
{
    public class CurrencyService : LogicServiceBase<ICurrencyService>, ICurrencyService
    {
        /// <summary>
        /// Fallback for how many non-standard snapshots GetCurrencyRateSnapshotList shows when the
        /// tenant setting is missing or does not parse as an integer.
        /// </summary>
        private const int _DefaultLimitRecordNumberOfDisplayingExchangeRateSet = 90;
        private const int _MinimumNumberOfDisplayingExchangeRateSet = 0;

        public CurrencyService(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        #region private classes
        /// <summary>
        /// Row shape for the GetOperatorTenantDefaultCurrencyID procedure result. Both IDs are
        /// nullable, so a missing tenant default compares unequal to every currency ID.
        /// </summary>
        [global::DevExpress.Xpo.Persistent]
        private class OperatorTenantSettingCurrency
        {
            public int? OperatorCurrencyID { get; set; }
            public int? TenantCurrencyID { get; set; }
        }
        #endregion

        #region Services for customer currencies

        /// <summary>
        /// A null filter returns every currency, while true or false keeps only active or only
        /// inactive ones. The system default currency is listed first, and the rest follow by name.
        /// </summary>
        public IList<CurrencyListModel> GetCurrencies(bool? enabled)
        {
            IQueryable<CurrencyListModel> result = Session.Query<CurrencyListModel>();

            if (enabled.HasValue)
                result = result.Where(cur => cur.IsActive == enabled);

            result = result.OrderByDescending(c => c.IsSystemDefault).ThenBy(c => c.CurrencyName);

            return result.ToList();
        }

        /// <summary>
        /// The filter is passed to the procedure as the text of the bool, that is "True" or
        /// "False".
        /// </summary>
        public IEnumerable<CurrencyRateInfoListModel> GetCurrencyRateInfoList(bool? enabled)
        {
            IEnumerable<CurrencyRateInfoListModel> res;
            if (enabled.HasValue)
            {
                res = Session.GetObjectsFromSproc<CurrencyRateInfoListModel>("CurrencyRateInfoGetDistinctByIsActive", enabled.ToString());
            }
            else
            {
                res = Session.GetObjectsFromSproc<CurrencyRateInfoListModel>("CurrencyRateInfoGetDistinct");
            }

            // Drops inactive currencies that have no retirement date, and keeps active ones and
            // retired ones that were given a retirement date.
            res =
                from cur in res
                where cur.IsActive || (!cur.IsActive && cur.RetirementDate.HasValue)
                select cur;

            // Materialises the sequence so the caller does not run the procedure and filter again
            // on each enumeration.
            res = res.ToList();

            return res;
        }
        #endregion

        #region Get customer currencies for Dropdown
        /// <summary>
        /// Pairs currency IDs with their names as dropdown items, with selectedKey as the chosen
        /// entry. Nothing checks that selectedKey is among the items.
        /// </summary>
        private StringWithKey<int> GetCurrenciesDropdown(int selectedKey, List<CurrencyListModel> currencyList)
        {
            StringWithKey<int> result =
                new StringWithKey<int>(selectedKey,
                                        currencyList.Select(c =>
                                                            new KeyValuePair<object, string>(c.CurrencyID, c.CurrencyName))
                                                    .ToList());

            return result;
        }

        /// <summary>
        /// Builds the dropdown from the rates' display names and makes sure the selected currency
        /// appears in it. If selectedKey is not among the rates, it is looked up in the currency
        /// table and appended. Single() then throws when that currency does not exist.
        /// </summary>
        public StringWithKey<int> GetCurrenciesDropdown(int selectedKey, IEnumerable<CurrencyRateInfoModel> currencyRateInfoList)
        {
            List<KeyValuePair<object, string>> ret = currencyRateInfoList
                                                        .Select(c => new KeyValuePair<object, string>(c.CurrencyID, c.CurrencyNameDisplay)).ToList();
            // SingleOrDefault throws if the same currency ID appears twice in the rate list.
            CurrencyRateInfoModel currencyDefSingle = currencyRateInfoList.SingleOrDefault(x => x.CurrencyID == selectedKey);
            if (currencyDefSingle == null)
            {
                Currency currencyDef = Session.Query<Currency>().Where(x => x.CurrencyID == selectedKey).Single();
                // Appended after the rate entries, so a currency that is missing from the snapshot
                // shows up last.
                ret.Add(new KeyValuePair<object, string>(currencyDef.CurrencyID, Currency.GetCurrencyTitle(currencyDef.CurrencyName, currencyDef.CurrencyResourceID)));
            }

            StringWithKey<int> ret2 = new StringWithKey<int>(selectedKey, ret);
            return ret2;
        }

        /// <summary>
        /// IsEdit is passed straight through as the active filter. An edit gets only active
        /// currencies, and a create gets only inactive ones.
        /// </summary>
        public StringWithKey<int> GetDisabledCurrencies(int selectedKey, bool IsEdit)
        {
            // Get all the currencies for a drop down list
            // We do this from the database layer, because we want to have control over the active status and retired status at this point. 
            List<CurrencyListModel> currencyList = GetCurrencies(IsEdit).ToList();

            StringWithKey<int> result = GetCurrenciesDropdown(selectedKey, currencyList);

            return result;
        }

        #endregion

        #region Customer currency CRUD

        /// <summary>
        /// Determines whether This Tenant is in only currency mode
        /// </summary>
        /// <returns>
        /// true if single currency is defined for this tenant
        /// </returns>
        public bool IsSingleCurrencyMode()
        {
            return DatabaseLayer.Procedures.IsSingleCurrencyMode();
        }

        /// <summary>
        /// Returns a model with only the defaults below when currencyID is null or unknown.
        /// Currencies is still set to the requested ID.
        /// </summary>
        public CurrencyEditModel GetModelForEdit(int? currencyID, bool IsEdit)
        {
            var currency = new CurrencyEditModel();

            if (currencyID.HasValue)
            {
                // The cast assumes the database layer also implements IAdministrationTables, and a
                // null from "as" would fail on the next line.
                var context = DatabaseLayer as IAdministrationTables;

                // Get the Currency Object
                var databaseCurrencyObject = context.Currency.GetByID(currencyID.Value);

                if (databaseCurrencyObject != null)
                {
                    // Get the default currency ID for the operator tenant. 
                    var OperatorTenantSetting = Session
                        .GetObjectsFromSproc<OperatorTenantSettingCurrency>("GetOperatorTenantDefaultCurrencyID")
                        .Single();

                    currency.CurrencyID = databaseCurrencyObject.CurrencyID;
                    currency.CurrencyName = databaseCurrencyObject.CurrencyName;
                    currency.CurrencyCode = databaseCurrencyObject.CurrencyCode;
                    currency.CurrencyResourceID = databaseCurrencyObject.CurrencyResourceID;
                    currency.IsActive = databaseCurrencyObject.IsActive;
                    currency.LongPrefix = databaseCurrencyObject.LongPrefix;
                    currency.ShortPrefix = databaseCurrencyObject.ShortPrefix;
                    currency.ShortSuffix = databaseCurrencyObject.ShortSuffix;
                    currency.LongSuffix = databaseCurrencyObject.LongSuffix;
                    currency.Countries = databaseCurrencyObject.Countries;
                    currency.Comments = databaseCurrencyObject.Comments;
                    currency.ActivationDate = databaseCurrencyObject.ActivationDate;
                    currency.RetirementDate = databaseCurrencyObject.RetirementDate;
                    // Only the tenant currency ID decides the default flag, and the operator ID is
                    // read but not used here.
                    currency.IsDefault = currency.CurrencyID == OperatorTenantSetting.TenantCurrencyID;
                    currency.IsSingleCurrency = IsSingleCurrencyMode();

                }

            }

            currency.IsEdit = IsEdit;
            // Every edit model starts at a rate of 1.0. SaveCurrency writes this rate into all
            // snapshots for a new currency.
            currency.Rate = 1.0;
            if (currencyID.HasValue)
                currency.Currencies = currencyID.GetValueOrDefault();

            // Builds the status dropdown from IsEdit, IsDefault and IsActive, so those must be set
            // before this call.
            SetupModelForEdit(currency);

            return currency;
        }

        /// <summary>
        /// Fills Status with two entries whose keys 0 and 1 mean active and retired. Editing a
        /// non-default currency offers the verbs Activate or Retire, and otherwise the labels
        /// Active or Retired are shown.
        /// </summary>
        public void SetupModelForEdit(CurrencyEditModel currency)
        {
            //// Create the Status drop down
            NameIDInfoI18NCollection statusList = new NameIDInfoI18NCollection();

            if (currency.IsEdit && currency.IsDefault == false)
            {
                statusList.Add(new NameIDInfoI18N(0, "Activate", Properties.Resources.Currency_Activate));
                statusList.Add(new NameIDInfoI18N(1, "Retire", Properties.Resources.Currency_Retire));
            }
            else
            {
                statusList.Add(new NameIDInfoI18N(0, "Active", Properties.Resources.Currency_Active));
                statusList.Add(new NameIDInfoI18N(1, "Retired", Properties.Resources.Currency_Retired));
            }

            // A new currency always preselects 0 (active). An edit preselects from IsActive, for
            // example 1 for a retired currency.
            int selectedStatus = currency.IsEdit ? (currency.IsActive ? 0 : 1)
                                                    : 0;

            currency.Status = new StringWithKey<int>(selectedStatus, statusList);

        }

        /// <summary>
        /// A null ID does nothing. Otherwise the stored procedure switches the tenant default to
        /// the given currency.
        /// </summary>
        public void SwitchDefaultCurrency(int? newDefCurrencyID)
        {
            if (newDefCurrencyID.HasValue && newDefCurrencyID != null)
            {
                Session.ExecuteProcedure("CurrencySwitchTenantDefault", newDefCurrencyID.Value);
            }
        }

        /// <summary>
        /// Inserts or updates a currency from the model and stamps the current user and local time.
        /// For new currencies it also writes the model rate into every snapshot.
        /// </summary>
        public void SaveCurrency(CurrencyEditModel model)
        {
            // The cast assumes the database layer implements IAdministrationTables.
            var context = DatabaseLayer as IAdministrationTables;

            // First we Insert/Update the Currency
            // Check if Currency Exists first
            var currency = context.Currency.GetByID(model.CurrencyID);

            // Currency does not exist
            if (currency == null)
            {
                // Name and code are copied only when the currency is created. Edits cannot change
                // them through this method.
                currency = new Currency();
                currency.CurrencyName = model.CurrencyName;
                currency.CurrencyCode = model.CurrencyCode;
            }

            // Null affixes are stored as empty strings.
            currency.LongPrefix = model.LongPrefix ?? string.Empty;
            currency.ShortPrefix = model.ShortPrefix ?? string.Empty;
            currency.LongSuffix = model.LongSuffix ?? string.Empty;
            currency.ShortSuffix = model.ShortSuffix ?? string.Empty;

            currency.UpdatedUser = ComplianceIdentity.UserName;
            currency.UpdatedDate = DateTime.Now.ToLocalTime();

            // The status changes only on a real transition. Inactive to active stamps
            // ActivationDate with UpdatedDate and clears the retirement date. Active to inactive
            // stamps RetirementDate. Every other case leaves the stored dates and flag as they
            // are.
            if (!currency.IsActive)
            {
                if (model.IsActive)
                {
                    currency.ActivationDate = currency.UpdatedDate;
                    currency.IsRetirementDateNull = true;
                    currency.IsActive = model.IsActive;
                }
            }
            else
            {
                if (!model.IsActive)
                {
                    currency.IsActive = model.IsActive;
                    currency.RetirementDate = currency.UpdatedDate;
                }
            }

            // Save returns the stored ID. For a new currency this is the ID that the snapshot
            // rates below need.
            currency.CurrencyID = context.Currency.Save(currency);

            // Only creation seeds snapshot rates, so editing a currency never touches its rates.
            if (!model.IsEdit)  // create new one
                AddUpdateCurrencyRateInSnapShot(currency.CurrencyID, model.Rate);

            // invalidate the currency cache
            HttpContext.Current.Cache.Invalidate(CacheScope.Server, "Currency");
        }

        /// <summary>
        /// Writes one rate row for the currency into every snapshot, reusing an existing row or
        /// creating one. For example, three snapshots and rate 1.0 give three rows at 1.0. With no
        /// snapshots nothing is saved.
        /// </summary>
        private void AddUpdateCurrencyRateInSnapShot(int currencyID, double rate)
        {
            var conditions = new CurrencyRateCollection();
            // The cast assumes the database layer implements ICoreTables.
            var context = DatabaseLayer as ICoreTables;
            var currencyRateSnapshot = context.CurrencyRateSnapshot.GetAll();

            foreach (CurrencyRateSnapshot s in currencyRateSnapshot)
            {

                var currencyRate = context.CurrencyRate.GetBySnapshotIDCurrencyID(s.CurrencyRateSnapshotID, currencyID);
                if (currencyRate == null)
                {
                    currencyRate = new CurrencyRate();
                }

                currencyRate.CurrencyID = currencyID;
                currencyRate.Rate = rate;
                currencyRate.SnapshotID = s.CurrencyRateSnapshotID;

                conditions.Add(currencyRate);
            }

            if (conditions.Count > 0)
            {
                context.CurrencyRate.SaveAll(conditions);
            }
        }
        #endregion


        #region Services for snapshot
        /// <summary>
        /// Returns the newest non-standard snapshots, up to the tenant limit, followed by at most
        /// one standard-rate snapshot. Each entry carries its header fields, its reference currency
        /// title and an in-use flag.
        /// </summary>
        public IEnumerable<CurrencyRateSnapshotListModel> GetCurrencyRateSnapshotList()
        {

            // Retrieve the snapshot record number if displaying
            var limitRecordNumberA = DatabaseLayer.ComplianceTenantSetting.GetBySettingNameID((int)CMPTSNames.LimitRecordNumberOfDisplayingExchangeRateSet);
            int limitRecordNumber;
            // A missing setting or one that is not an integer falls back to 90. A negative value
            // is then clamped to 0, and Take(0) yields no non-standard snapshots at all.
            if (limitRecordNumberA == null || !Int32.TryParse(limitRecordNumberA.SettingValue, out limitRecordNumber))
            {
                limitRecordNumber = _DefaultLimitRecordNumberOfDisplayingExchangeRateSet;
            }

            // Ensure the set isn't < 0
            limitRecordNumber = limitRecordNumber < 0 ? 0 : limitRecordNumber;

            // build lookup for reference currencies
            IDictionary<int, string> currLookup =
                Session.Query<Currency>()
                .ToDictionary(x => x.CurrencyID, x => Currency.GetCurrencyTitle(x.CurrencyName, x.CurrencyResourceID));

            // Only grab limited rates
            var snapshotWithoutStandardRate = (from s in
                                                   (from rate in Session.Query<CurrencyRateInfoListModel>()
                                                    where rate.IsStandardRateSnapshot == false
                                                    group rate by rate.SnapshotID into g
                                                    select g).AsEnumerable()

                                               select new CurrencyRateSnapshotListModel()
                                                         {
                                                             // Groups rates by snapshot and orders each group by
                                                             // currency name. Groups are ranked by descending
                                                             // SnapshotID, so a limit of 5 over IDs 1 to 8 keeps
                                                             // 8, 7, 6, 5 and 4.
                                                             SnapshotID = s.Key,
                                                             CurrencyRates = s.OrderBy(c => c.CurrencyName).ToList()
                                                         }).OrderByDescending(s => s.SnapshotID).Take(limitRecordNumber).ToList();

            // Retrieve the snapshot of standard currency rate
            var snapshotWithStandardRate = (from s in
                                                (from rate in Session.Query<CurrencyRateInfoListModel>()
                                                 where rate.IsStandardRateSnapshot == true
                                                 group rate by rate.SnapshotID into g
                                                 select g).AsEnumerable()

                                            select new CurrencyRateSnapshotListModel()
                                                      {
                                                          // Not limited. Only the first standard group is used
                                                          // below.
                                                          SnapshotID = s.Key,
                                                          CurrencyRates = s.OrderBy(c => c.CurrencyName).ToList()
                                                      }).ToList();

            // The standard snapshot goes at the end of the list, after the limited non-standard
            // ones.
            if (snapshotWithStandardRate.Count() > 0)
            {
                snapshotWithStandardRate.First().IsStandardRateSnapshot = true;
                snapshotWithoutStandardRate.Add(snapshotWithStandardRate.First());
            }

            foreach (var s in snapshotWithoutStandardRate)
            {
                // Header fields come from the first rate of each group, and all rates in a group
                // share the same snapshot.
                var item = s.CurrencyRates.FirstOrDefault();
                if (item != null)
                {
                    s.SnapshotID = item.SnapshotID;
                    s.SnapshotName = item.SnapshotName;
                    s.SnapshotDate = item.SnapshotDate;
                    s.IsStandardRateSnapshot = item.IsStandardRateSnapshot;
                    s.SnapshotResourceID = item.SnapshotResourceID;
                    // The dictionary indexer throws KeyNotFoundException when the reference
                    // currency ID is not in the currency table.
                    s.ReferenceCurrency = currLookup[item.SnapshotReferenceCurrencyID];
                    // Runs one procedure call per listed snapshot, with a null currency so only
                    // snapshot usage is checked.
                    s.IsInUse = DatabaseLayer.Procedures.CurrencyOrSnapshotIsInUsed(null, item.SnapshotID);
                  

                }
            }

            return snapshotWithoutStandardRate;

        }

        /// <summary>
        /// Returns every snapshot row through the core table without filtering or ordering.
        /// </summary>
        public IEnumerable<CurrencyRateSnapshot> GetAllCurrencySnapshots()
        {

            var context = DatabaseLayer as ICoreTables;
            var snapshotList = context.CurrencyRateSnapshot.GetAll();

            return snapshotList;

        }

        /// <summary>
        /// A null ID does nothing, and a snapshot that is reported as in use is silently left in
        /// place.
        /// </summary>
        public void DeleteCurrencyRateSnapshot(int? snapshotID)
        {
            if (snapshotID != null)
            {
                var context = DatabaseLayer as ICoreTables;
                if (!DatabaseLayer.Procedures.CurrencyOrSnapshotIsInUsed(null, snapshotID.Value))
                {
                    // The removal runs in a transaction. Any failure rolls it back and rethrows
                    // the original exception.
                    this.Session.BeginTransaction();
                    try
                    {
                        context.CurrencyRateSnapshot.RemoveByID(snapshotID.Value);
                        this.Session.CommitTransaction();
                    }
                    catch
                    {
                        this.Session.RollbackTransaction();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a model for an existing snapshot when the ID is non-null and non-zero. Otherwise
        /// it returns the active standard rates as the template for a new snapshot.
        /// </summary>
        public CurrencyRateSnapshotEditModel GetCurrencySnapshotModelForEdit(int? snapshotID)
        {
            var model = new CurrencyRateSnapshotEditModel();

            // Fetch the Snapshot if we are editing
            if (snapshotID != null && snapshotID != 0)
            {
                var databaseSnapshot = (DatabaseLayer as ICoreTables).CurrencyRateSnapshot.GetByID(snapshotID.Value);
                if (databaseSnapshot != null)
                {
                    model.CurrencyRateSnapshotID = databaseSnapshot.CurrencyRateSnapshotID;
                    model.SnapshotName = databaseSnapshot.SnapshotName;
                    model.SnapshotResourceID = databaseSnapshot.SnapshotResourceID;
                    model.SnapshotDate = databaseSnapshot.SnapshotDate;
                    model.SnapshotReferenceCurrencyID = databaseSnapshot.SnapshotReferenceCurrencyID;
                    model.IsStandardRateSnapshot = databaseSnapshot.IsStandardRateSnapshot;
                }
                else
                {
                    // For an unknown ID, CurrencyRateSnapshotID keeps its default, so the rate
                    // lookup below uses that default instead of the requested ID.
                    model.IsStandardRateSnapshot = false;
                }
                // Loads every rate of the snapshot, active or not, sorted by display name.
                model.CurrencyRates = Session.GetObjectsByField<CurrencyRateInfoModel>("SnapshotID", model.CurrencyRateSnapshotID).OrderBy(s => s.CurrencyNameDisplay);
            }
            else
            {
                // Fetch only the active Currency Rates for the Standard Rate Collection
                model.CurrencyRates = Session.GetObjectsByField<CurrencyRateInfoModel>("IsStandardRateSnapshot", true).Where(r => r.IsActive).OrderBy(s => s.CurrencyNameDisplay);
            }
            // Create the Currency Reference select list

            var referenceCurrenyID = model.CurrencyRates.First().SnapshotReferenceCurrencyID;
            // First() throws when the rate list is empty. The reference currency is read from the
            // first rate, and the dropdown adds it if it is not among the rates.
            model.CurrencyList = GetCurrenciesDropdown(referenceCurrenyID, model.CurrencyRates);

            return model;
        }

        /// <summary>
        /// Saves the snapshot header and one rate per model row in a single transaction, and
        /// invalidates the currency cache only after the commit.
        /// </summary>
        public void SaveCurrencySnapshotModel(CurrencyRateSnapshotEditModel model)
        {
            // Get the Snapshot 
            var context = DatabaseLayer as ICoreTables;
            // The cast assumes the database layer implements ICoreTables.
            var databaseSnapshot = context.CurrencyRateSnapshot.GetByID(model.CurrencyRateSnapshotID);
            if (databaseSnapshot == null)
            {
                databaseSnapshot = new CurrencyRateSnapshot(); // Create a new one, this is a new snapshot
            }

            this.Session.BeginTransaction();
            try
            {
                // A standard-rate snapshot keeps its date and name. Only its reference currency,
                // audit fields and rates are updated.
                if (model.SnapshotDate != null && databaseSnapshot.IsStandardRateSnapshot != true)
                    databaseSnapshot.SnapshotDate = model.SnapshotDate.Value;

                if (!databaseSnapshot.IsStandardRateSnapshot)
                {
                    databaseSnapshot.SnapshotName = model.SnapshotName ?? "";
                    // The resource ID is set to the same text as the name, with a null name stored
                    // as an empty string.
                    databaseSnapshot.SnapshotResourceID = databaseSnapshot.SnapshotName;
                }
                // The reference currency is the key selected in the dropdown, so CurrencyList must
                // be populated.
                databaseSnapshot.SnapshotReferenceCurrencyID = model.CurrencyList.Key;
                databaseSnapshot.UpdatedUser = ComplianceIdentity.UserName;
                databaseSnapshot.UpdatedDate = DateTime.Now.ToLocalTime();

                // Save returns the snapshot ID, which each rate needs to link to a newly created
                // snapshot.
                int snapshotID = context.CurrencyRateSnapshot.Save(databaseSnapshot);

                // Save the Rates
                CurrencyRateCollection currencyRates = new CurrencyRateCollection();
                foreach (var r in model.CurrencyRates)
                {
                    // Reuses the existing row for this snapshot and currency, so saving twice
                    // updates rather than duplicates.
                    var curRate = context.CurrencyRate.GetBySnapshotIDCurrencyID(snapshotID, r.CurrencyID);
                    if (curRate == null)
                    {
                        curRate = new CurrencyRate();
                        curRate.CurrencyID = r.CurrencyID;
                    }

                    curRate.Rate = r.Rate;
                    curRate.SnapshotID = snapshotID;
                    curRate.UpdatedUser = ComplianceIdentity.UserName;
                    // All rates share the header's timestamp, so a save gives one consistent
                    // UpdatedDate.
                    curRate.UpdatedDate = databaseSnapshot.UpdatedDate;
                    currencyRates.Add(curRate);
                }
                if (currencyRates.Count > 0)
                {
                    context.CurrencyRate.SaveAll(currencyRates);
                }

                this.Session.CommitTransaction();

                // invalidate the currency snapshot cache
                HttpContext.Current.Cache.Invalidate(CacheScope.Server, "Currency");
            }
            catch
            {
                this.Session.RollbackTransaction();
                throw;
            }
        }

        /// <summary>
        /// Delegates entirely to the named procedure, passing the date as its only argument.
        /// </summary>
        public IEnumerable<CurrencyRateInfoModel> GetCurrencyRateInfoByNearestSnapshotDate(DateTime date)
        {
            return Session.GetObjectsFromSproc<CurrencyRateInfoModel>("GetCurrencyRateInfoByNearestSnapshotDate", date);
        }


        #region Services for currency editor

        /// <summary>
        /// Results are cached through the attribute, with the listed scopes and "Culture" passed as
        /// arguments.
        /// </summary>
        [Cache(CacheScope.Process | CacheScope.Client, 60, "Culture", CacheFlags.None)]
        public IList<CurrencyEditorRateModel> GetSiblingRates(int? rateID)
        {
            // A null or unknown rate ID resolves to the snapshot with the latest SnapshotDate.
            var snapshotID = GetSnapshotIDForRateID(rateID ?? 0);

            return Session.Query<CurrencyRateInfo>()
                .Where(rateInfo => rateInfo.SnapshotID == snapshotID)
                .AsEnumerable()
                .Select(info => new CurrencyEditorRateModel(info))
                .ToList();
        }

        /// <summary>
        /// Resolves a snapshot and a selected rate, then returns all rates of that snapshot with a
        /// dropdown keyed by rate ID. A positive snapshot ID wins. Otherwise the snapshot comes
        /// from the rate, or else the latest snapshot is used.
        /// </summary>
        public CurrencyEditorModel GetCurrencyEditorModel(int? selectedRateID, int? selectedSnapshotID)
        {
            int referenceRateID = selectedRateID ?? 0;
            int referenceSnapshotID = selectedSnapshotID ?? 0;
            if (referenceSnapshotID <= 0)
            {
                referenceSnapshotID = GetSnapshotIDForRateID(referenceRateID);
            }

            var ratesInSameSnapshot =
                Session.Query<CurrencyRateInfo>().Where(rateInfo => rateInfo.SnapshotID == referenceSnapshotID).ToList();

            var currencyRates = ratesInSameSnapshot.Select(rateInfo =>
                new CurrencyEditorRateModel(rateInfo)).ToList();

            // With no rate given, the snapshot's default rate is selected. First throws if that
            // snapshot has no default rate.
            if (referenceRateID <= 0)
            {
                referenceRateID = currencyRates.First(r => r.Default).CurrencyRateID;
            }
            else if(!currencyRates.Any(r => r.CurrencyRateID == referenceRateID))
            {
                // A rate from another snapshot is mapped through its currency. For example, rate
                // 42 for currency 7 selects currency 7's rate in this snapshot.
                var currencyForRate = Session.Query<CurrencyRate>()
                    .Where(rate => rate.CurrencyRateID == referenceRateID)
                    .Select(rate => rate.CurrencyID).FirstOrDefault();

                referenceRateID = currencyRates.Where(r => r.CurrencyID == currencyForRate)
                    .Select(r => r.CurrencyRateID).FirstOrDefault();

                // If the currency has no rate in this snapshot, FirstOrDefault gives 0 and the
                // default rate is selected instead.
                if (referenceRateID <= 0)
                {
                    referenceRateID = currencyRates.First(r => r.Default).CurrencyRateID;
                }
            }

            // Dropdown keys are rate IDs, not currency IDs, which matches the CurrencyRateID keys
            // chosen above.
            var currencies = ratesInSameSnapshot.Select(r => new KeyValuePair<object, string>(r.CurrencyRateID, r.CurrencyDisplayText)).ToList();

            var viewModel = new CurrencyEditorModel()
            {
                SnapshotID = referenceSnapshotID,
                CurrencyRate = new StringWithKey<int>(referenceRateID, currencies),
                SnapshotRates = currencyRates
            };

            return viewModel;
        }

        /// <summary>
        /// Returns the snapshot that owns the rate. If the rate ID is not positive or has no stored
        /// rate, it returns the snapshot with the latest SnapshotDate, and First() throws when no
        /// snapshots exist.
        /// </summary>
        private int GetSnapshotIDForRateID(int rateID)
        {
            int snapshotID = 0;
            var parmsExist = rateID > 0;
            if (parmsExist)
            {
                snapshotID = Session.Query<CurrencyRate>().Where(rate => rate.CurrencyRateID == rateID)
                    .Select(rate => rate.SnapshotID).FirstOrDefault();

                // FirstOrDefault yields 0 for an unknown rate, and that 0 sends the lookup to the
                // fallback below.
                parmsExist = snapshotID > 0;
            }
            if (!parmsExist)
            {
                snapshotID = Session.Query<GalveTix.Compliance.Database.API.CurrencyRateSnapshot>()
                    .OrderByDescending(s => s.SnapshotDate)
                    .Select(s => s.CurrencyRateSnapshotID).First();
            }

            return snapshotID;
        }
        #endregion

        #endregion

        #region Helper functions

        /// <summary>
        /// Reports whether another snapshot already has this date, excluding the snapshot with the
        /// given ID. If snapshot 4 is the only match, id 4 gives false. A null id makes every match
        /// count, because an int never equals null.
        /// </summary>
        public bool SnapshotDateExists(DateTime date, int? id)
        {
            var checkSnapshot = Session.GetObjectsFromSproc<CurrencyRateSnapshot>("CurrencyRateSnapshotGetBySnapshotDate", date);
            return checkSnapshot.Any(rate => rate.CurrencyRateSnapshotID != id);
        }

        #endregion

    }
}
