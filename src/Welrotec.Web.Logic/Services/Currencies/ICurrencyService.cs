using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Data.ViewModels.CurrencyEditor;
using GalveTix.Compliance.Database.API;
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Currencies
{
    /// <summary>
    /// Service for currencies, their rates and dated rate snapshots. A currency pair has one rate
    /// per snapshot, so the same pair shows up in several snapshots, and GetSiblingRates returns
    /// those rates from the other snapshots. Snapshot dates are meant to be distinct:
    /// SnapshotDateExists takes the id of the snapshot being edited so its own date is left out of
    /// the check, and a null id checks against every snapshot.
    /// GetCurrencyRateInfoByNearestSnapshotDate picks the snapshot closest to the given date, so a
    /// date between two snapshots uses whichever is nearer. GetCurrencies and
    /// GetCurrencyRateInfoList take a nullable enabled flag, where true and false pick enabled or
    /// disabled entries. GetDisabledCurrencies with IsEdit set also includes the currency being
    /// edited, so its current choice stays selectable. Being IDisposable, an instance must be
    /// disposed by its owner.
    /// </summary>
    public interface ICurrencyService : ILogicService, IDisposable
    {
        /// <summary>
        /// Gets Either enabled or disabled list of currencies
        /// </summary>
        /// <param name="enabled">true if fetching only enabled currencies else false</param>
        /// <returns>Enabled or Disabled(depending on param)Currencies</returns>
        IList<CurrencyListModel> GetCurrencies(bool? enabled);

        /// <summary>
        /// Gets the list of rates in the system
        /// </summary>
        /// <param name="enabled">to filter out only enabled rates</param>
        /// <returns>An Enumerable list of rates</returns>
        IEnumerable<CurrencyRateInfoListModel> GetCurrencyRateInfoList(bool? enabled);

        /// <summary>
        /// Retrieves the drop list of currencies to set the currency being edited
        /// </summary>
        /// <param name="selectedKey">The key of the selected Currency</param>
        /// <param name="IsEdit">if edit is true, include current currency or vice versa</param>
        /// <returns>A String with key value pair of currency </returns>
        StringWithKey<int> GetDisabledCurrencies(int selectedKey, bool IsEdit);

        /// <summary>
        /// Sets up or updates the model as appropriate prior to display in the Edit UI. 
        /// </summary>
        /// <param name="currencyID">The ID of the currency to set up</param>
        /// <param name="IsEdit">whether an existing currency is being edited</param>
        /// <returns>The currency edit model</returns>
        CurrencyEditModel GetModelForEdit(int? currencyID, bool IsEdit);

        /// <summary>
        /// Save Currency into the database.
        /// </summary>
        /// <param name="model">Model for currency to Save</param>
        void SaveCurrency(CurrencyEditModel model);

        /// <summary>
        /// Gets a list of currency rate snapshots
        /// </summary>
        /// <returns>Enumerable list of currency rate snapshots</returns>
        IEnumerable<CurrencyRateSnapshotListModel> GetCurrencyRateSnapshotList();

        /// <summary>
        /// Deletes a currency snapshot from the ID.
        /// </summary>
        /// <param name="snapshotID">The ID of the snapshot to delete</param>
        void DeleteCurrencyRateSnapshot(int? snapshotID);

        /// <summary>
        /// Gets a model for editing and updating a currency rate snapshot with all its rates
        /// </summary>
        /// <param name="snapshotID">The ID of the snapshot to edit</param>
        /// <returns>Edit model of a currency rate snapshot</returns>
        CurrencyRateSnapshotEditModel GetCurrencySnapshotModelForEdit(int? snapshotID);

        /// <summary>
        /// Saves a currency model to the database.
        /// </summary>
        /// <param name="model">The modle containing the currency edit information</param>
        void SaveCurrencySnapshotModel(CurrencyRateSnapshotEditModel model);

        /// <summary>
        /// Gets a list of rate informations in which are filtered by the snapshot closest to the given date.
        /// </summary>
        /// <param name="date">The date which will be used to retrieve the nearest snapshot</param>
        /// <returns></returns>
        IEnumerable<CurrencyRateInfoModel> GetCurrencyRateInfoByNearestSnapshotDate(DateTime date);

        /// <summary>
        /// Gets a list of the rates that are siblings of the given rate (rates of the same currency but in different snapshots)
        /// </summary>
        /// <param name="rateID">The rate to check</param>
        /// <returns>List of rates where currency pair matches the one given in the parameter</returns>
        IList<CurrencyEditorRateModel> GetSiblingRates(int? rateID);

        /// <summary>
        /// Gets a list of all the snapshots in the system.
        /// </summary>
        /// <returns>Enumerable list of all currency snapshots</returns>
        IEnumerable<CurrencyRateSnapshot> GetAllCurrencySnapshots();

        /// <summary>
        /// Gets a model containing all the information needed for the currency snapshot editor UI
        /// </summary>
        /// <param name="selectedRateID">The currently selected rate</param>
        /// <param name="selectedSnapshotID">The current selected</param>
        /// <returns>the model for the editor</returns>
        CurrencyEditorModel GetCurrencyEditorModel(int? selectedRateID, int? selectedSnapshotID);

        /// <summary>
        /// Checks wether a given entered date is already present in database or not
        /// </summary>
        /// <param name="date">Date to be checked</param>
        /// <param name="id">Snapshot ID to avoid when checked (in case it is edit)</param>
        /// <returns>True if exists, false otherwise</returns>
        bool SnapshotDateExists(DateTime date, int? id);

        /// <summary>
        /// Loads the Dropdown with latest enabled currency rates
        /// </summary>
        /// <param name="selectedKey">key being selected</param>
        /// <param name="currencyRateInfoList">currency rates to load into the dropdown</param>
        /// <returns>list of enabled currency rates in a strignwithkey</returns>        
        StringWithKey<int> GetCurrenciesDropdown(int selectedKey, IEnumerable<CurrencyRateInfoModel> currencyRateInfoList);

        /// <summary>
        /// Switches the default currency to the new currency
        /// </summary>
        /// <param name="newDefCurrencyID">the new currency which will be set as default</param>
        void SwitchDefaultCurrency(int? newDefCurrencyID);

        /// <summary>
        /// Returns wether the system is in single currency mode or not.
        /// </summary>
        /// <returns>return true if single currency mode and false if in multi cuurency mode</returns>
        bool IsSingleCurrencyMode();

    }
}
