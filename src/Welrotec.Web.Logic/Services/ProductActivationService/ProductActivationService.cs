/*
 * Exposes license and activation information to the web layer. Static arrays of
 * ListedTermWithDescription pair a display name with a selector that picks a term out of a
 * LicenseDetailsInstance. GetAllFNMPLicenses and GetFNMPServerLicenses turn these arrays into
 * FNMPLicenseProductModel rows with a subscribed flag and a sort index. Other methods read the
 * installed License for details and device and server counts. They also check a tenant's
 * streamlined login term through the security service and return cached active-device counts or
 * queried server lists. The license-based methods return empty or default results when no license
 * is installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel= Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using GalveTix.Database;

using Welrotec.LicenseManagement;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Core;
using Welrotec.Web.Logic.Services.Security;
using Welrotec.Web.Logic.Properties;

namespace Welrotec.Web.Logic.Services.ProductActivationService
{
    /// <summary>
    /// DatabaseLayer and Session come from the base class. The security service is used only to
    /// look up tenants.
    /// </summary>
    public class ProductActivationService : LogicServiceBase<IProductActivationService>, IProductActivationService
    {
        private readonly ISecurityService m_SecurityService;

        public ProductActivationService(IComplianceDatabaseLayer database, ISecurityService securityService) : base(database)
        {
            m_SecurityService = securityService;
        }

        /// <summary>
        /// Global scope with a duration argument of 5 * 60 = 300, so repeated calls can be answered
        /// from a cache shared by all callers instead of recounting.
        /// </summary>
        [Cache(CacheScope.Global, 5 * 60)]
        public GalveTix.Compliance.Database.API.ActiveComputerCount GetActiveDeviceStatus()
        {
            return ActiveComputerCountBuilder.GetActiveComputerCount(DatabaseLayer);
        }

        /// <summary>
        /// Returns false for a null or empty UID and for a UID the security service cannot resolve.
        /// Otherwise the answer is the availability of the MSPStreamlinedLogin term in that
        /// tenant's license.
        /// </summary>
        public bool IsStreamlinedLoginEnabled(string tenantUID)
        {
            if (string.IsNullOrEmpty(tenantUID))
            {
                return false;
            }

            var securedEnabled = false;
            var tenant = m_SecurityService.GetTenantByUID(tenantUID);

            if (tenant != null)
            {
                securedEnabled = License.GetLicenseByTenant(tenantUID).MSPStreamlinedLogin.Available;
            }

            return securedEnabled;
        }

        /// <summary>
        /// The purpose of this class is to store information about FNMP licensed product and its resource
        /// </summary>
        private class ListedTerm
        {
            public string ResourceName { get; set; }

            /// <summary>
            /// The selector picks this entry's term out of a given license, so availability is
            /// always checked against whichever license instance is passed in.
            /// </summary>
            public Func<LicenseDetailsInstance, ILicenseTerm> Term { get; set; }

            public ListedTerm(string resourceName, Func<LicenseDetailsInstance, ILicenseTerm> term, bool isFNMEA)
            {
                ResourceName = resourceName;
                Term = term;
            }
        }

        private class ListedTermWithDescription : ListedTerm
        {
            public string Description { get; set; }

            public ListedTermWithDescription(string resourceName, Func<LicenseDetailsInstance, ILicenseTerm> term, string description, bool isFNMEA = false) :
                base(resourceName, term, isFNMEA)
            {
                Description = description;
            }
        }

        /// <summary>
        /// Each array below is one product group. checkAvailability tests membership with Contains
        /// on these arrays, and the class does not override equality, so an entry's group is
        /// decided by which array holds that exact instance.
        /// </summary>
        private static readonly ListedTermWithDescription[] s_FNMSProductAppRat =
        {
            new ListedTermWithDescription(
                "FNMS Application Rationalization",
                l => l.FNMSProductAppRat, ""),
        };

        /// <summary>
        /// The server blades are not listed by GetAllFNMPLicenses. There they only decide the
        /// Datacenters flag, and GetFNMPServerLicenses lists them, with SortOrder 0 to 4 in array
        /// order.
        /// </summary>
        private static readonly ListedTermWithDescription[] s_FNMServerBlades =
        {
            new ListedTermWithDescription(
                "IBM",
                l => l.PurlBladeIBM, ""),
            new ListedTermWithDescription(
                "Microsoft", 
                l => l.PurlBladeMicrosoft, ""),
            new ListedTermWithDescription(
                "Oracle", 
                l => l.PurlBladeOracle, ""),
            new ListedTermWithDescription(
                "Symantec", 
                l => l.PurlBladeSymantec, ""),
            new ListedTermWithDescription(
                "VMware", 
                l => l.PurlBladeVMware, ""), 
        };

        /// <summary>
        /// These entries are listed for every license type. Outside the app-rationalization-only
        /// case, their subscribed flag is their own term's availability.
        /// </summary>
        private static readonly ListedTermWithDescription[] s_NonFNMServerBlades =
        {
          new ListedTermWithDescription(
                "SAP Applications", 
                l => l.PurlBladeSAPPackages, ""),
          new ListedTermWithDescription(
                "Service Life Data Pack", 
                l => l.EOSLData, ""), 
        };

        private static readonly ListedTermWithDescription[] s_FNMClients =
        {
            new ListedTermWithDescription(
                "Clients", 
                l => l.FNMClients, ""),
        };

        private static readonly ListedTermWithDescription[] s_FNMDatacenters =
        {
            new ListedTermWithDescription(
                "Datacenters", 
                l => l.FNMDatacenters, ""),
        };

        public IEnumerable<DataModel.FNMPLicenseProductModel> GetAllFNMPLicenses()
        {
            // Starts from an empty array so each branch below can build its list with the same
            // Concat chain.
            var filteredLicensedProducts = new ListedTermWithDescription[] { };
            var currentLicense = License.CurrentLicense;
            if (!License.CurrentLicense.IsInstalled)
            {
                return Enumerable.Empty<FNMPLicenseProductModel>();
            }

            // With an app-rationalization-only license, only the app-rationalization entry counts
            // as subscribed. Otherwise Clients is always subscribed, and Datacenters is subscribed
            // when at least one server blade term is available. Every other entry follows its own
            // term, so with one blade available Datacenters is true even though the blades
            // themselves are not listed.
            Func<ListedTermWithDescription, LicenseDetailsInstance, bool> checkAvailability = ((t, l) =>
            {
                if (l.HasFNMSProductAppRatLicenseOnly())
                {
                    if (s_FNMSProductAppRat.Contains(t))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (!s_FNMClients.Contains(t) && !s_FNMDatacenters.Contains(t))
                    {
                        return t.Term(l).Available;
                    }
                    else
                    {
                        if (s_FNMDatacenters.Contains(t))
                        {
                            return s_FNMServerBlades.Any(i => i.Term(l).Available);
                        }
                        return true;
                    }
                }
            });

            // The app-rationalization entry leads the list only for that license type, which
            // shifts every SortOrder by one: Clients is 1 there and 0 otherwise.
            if (License.CurrentLicense.HasFNMSProductAppRatLicenseOnly())
            {
                filteredLicensedProducts = filteredLicensedProducts
                    .Concat(s_FNMSProductAppRat)
                    .Concat(s_FNMClients)
                    .Concat(s_FNMDatacenters)
                    .Concat(s_NonFNMServerBlades)
                    .ToArray();
            }
            else
            {
                filteredLicensedProducts = filteredLicensedProducts
                    .Concat(s_FNMClients)
                    .Concat(s_FNMDatacenters)
                    .Concat(s_NonFNMServerBlades)
                    .ToArray();
            }

            // Select is lazy, so checkAvailability runs against the captured currentLicense each
            // time the caller enumerates the result. SortOrder is the position in the combined
            // array.
            return filteredLicensedProducts.ToArray().Select((t, index) =>
            {
                return new FNMPLicenseProductModel()
                {
                    ProductName = t.ResourceName,
                    IsSubscribed = checkAvailability(t, currentLicense),
                    Description = t.Description,
                    SortOrder = index
                };
            });
        }

        public IEnumerable<FNMPLicenseProductModel> GetFNMPServerLicenses()
        {
            var currentLicense = License.CurrentLicense;
            if(!License.CurrentLicense.IsInstalled)
            {
                return Enumerable.Empty<FNMPLicenseProductModel>();
            }

            // Unlike GetAllFNMPLicenses, each blade's flag here is taken directly from its own
            // term, with no grouping rules.
            return s_FNMServerBlades.Select((t, index) =>
            {
                return new FNMPLicenseProductModel()
                {
                    ProductName = t.ResourceName,
                    IsSubscribed = t.Term(currentLicense).Available,
                    Description = t.Description,
                    SortOrder = index
                };
                    
                    
            });
        }

        public FNMPLicenseDetailsModel GetLicenseDetails()
        {
            // Every field stays at its default when no license is installed.
            var result = new FNMPLicenseDetailsModel();

            if (License.CurrentLicense.IsInstalled)
            {
                result.CompanyName = License.CompanyName;
                result.ProductVersion = AssemblyInfoHelper.GetProductVersion();

                // An app-rationalization-only license reports a fixed product name from the
                // license resources instead of the assembly's informational version.
                if (License.CurrentLicense.HasFNMSProductAppRatLicenseOnly())
                {
                    result.ProductInformationalVersion = LicenseManagement.Properties.Resources.ProductNameFnmsLite;
                }
                else
                {
                    result.ProductInformationalVersion = AssemblyInfoHelper.GetProductAssemblyInformationalVersion();
                }
                

                // A null expiry shows the perpetual text. Otherwise the date is formatted with the
                // current culture's short date pattern, such as month/day/year under en-US.
                result.SubscriptionEndDate = License.ExpiryDate == null
                        ? Resources.SubscriptionEndDate_Perpetual
                        : License.ExpiryDate.Value.ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);

                // The tenant setting replaces the model's default only when the setting is
                // present.
                var shareAnonymousData = GetComplianceTenantSetting(TenantSetting.CloudPortal_ShareAnonymousData);

                if (shareAnonymousData != null)
                {
                    result.ShareAnonymousData = shareAnonymousData;
                }
                result.IsServiceNowIntegrationLicensed = License.CurrentLicense.ServiceNowIntegration.Available;
                // Unlike its neighbours, this flag is stored as the string form of the term's
                // value, not as a bool.
                result.IsFnmpAPIIntegrationLicensed = License.CurrentLicense.ComplianceAPIIntegration.Value.ToString();
                result.IsSaasManagerIntegrationLicensed = License.CurrentLicense.SaasManagerIntegration.Available;
            }

            return result;
        }

        public FNMPLicensedProductsModel GetLicensedProducts()
        {
            var result = new FNMPLicensedProductsModel();

            if (License.CurrentLicense.IsInstalled)
            {
                var devicesActive = DatabaseLayer.Procedures.ComputerGetActiveCount();
                var devicesSubscribed = License.CurrentLicense.MaxManagedDevices.Value;
                var serversActive = DatabaseLayer.Procedures.ServerGetActiveCount();
                var serversSubscribed = License.CurrentLicense.MaxManagedServers.Value;

                result.DevicesActive = devicesActive;
                result.DevicesLicensed = License.CurrentLicense.MaxManagedDevices.Value;
                // Available devices are the licensed maximum minus the active count, floored at
                // zero, and a null maximum gives null. For example, 100 licensed with 120 active
                // gives 0, and 100 licensed with 70 active gives 30.
                if (!devicesSubscribed.HasValue)
                {
                    result.DevicesAvailable = null;                    
                }
                else if (devicesActive > devicesSubscribed.Value)
                {
                    result.DevicesAvailable = 0;
                }
                else
                {
                    result.DevicesAvailable = (int)(devicesSubscribed.Value - devicesActive);
                }
                result.ServersLicensed = serversSubscribed;
                result.ServersActive = serversActive;
                // Servers follow the same rule as devices: a null maximum gives null availability,
                // and an active count above the maximum gives 0.
                if (!serversSubscribed.HasValue)
                {
                    result.ServersAvailable = null;
                    result.IsServerLicenseTermAvailable = false;
                }
                else if (serversActive > serversSubscribed.Value)
                {
                    result.ServersAvailable = 0;
                    result.IsServerLicenseTermAvailable = true;
                }
                else
                {
                    result.ServersAvailable = (int)(serversSubscribed.Value - serversActive);
                    result.IsServerLicenseTermAvailable = true;
                }
                // The final flag comes from whether the license contains the server term at all.
                // This replaces whatever the branches above set.
                result.IsServerLicenseTermAvailable = License.CurrentLicense.MaxManagedServers.PresentInLicense;
            }

            return result;
        }

        public IEnumerable<FNMPActiveServersListModel> GetAllFnmpActiveServersList()
        {
            
                // The query is returned without being enumerated, so rows are read when the caller
                // iterates it.
                IEnumerable<FNMPActiveServersListModel> results = Session.Query<FNMPActiveServersListModel>();

                return results;
        }

    }
}
