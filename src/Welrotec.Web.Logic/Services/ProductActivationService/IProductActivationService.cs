/*
 * Declares product activation queries: active device counts, streamlined login status for a tenant
 * UID string, FNMP license lists and details, licensed products and active servers. Only
 * IsStreamlinedLoginEnabled takes an argument.
 */
using System.Collections.Generic;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.ProductActivationService
{
    public interface IProductActivationService : ILogicService
    {
        ActiveComputerCount GetActiveDeviceStatus();
        bool IsStreamlinedLoginEnabled(string tenantUID);
        IEnumerable<FNMPLicenseProductModel> GetAllFNMPLicenses();
        IEnumerable<FNMPLicenseProductModel> GetFNMPServerLicenses();
        FNMPLicenseDetailsModel GetLicenseDetails();
        FNMPLicensedProductsModel GetLicensedProducts();
        IEnumerable<FNMPActiveServersListModel> GetAllFnmpActiveServersList();
    }
}
