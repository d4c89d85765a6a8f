using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core.Caching;
using Welrotec.Web.Data.Resources;
using Welrotec.Web.Data.ViewModels.SAP;
using Welrotec.Web.Data.Constants;
using System.ComponentModel.DataAnnotations;

namespace Welrotec.Web.Logic.Services.SAP
{
	public class SAPService : LogicServiceBase<ISAPService>, ISAPService
	{
		public SAPService(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
		{
        }

        /// <summary>
        /// This method searches all SAP systems whose name or id contains search text
        /// </summary>
        /// <param name="searchText">SAP system sarch text</param>
        /// <returns>List of SAP systems</returns>
        /// <see cref="SAPSystemSearchModel"/>
        public IEnumerable<SAPSystemSearchModel> SearchForSAPSystems(string searchText)
        {
            // Systems of type SAPApplication are never returned. The rest are matched against
            // searchText by SearchQueryable.
            SearchQueryable<SAPSystemSearchModel> allSapSystems = new SearchQueryable<SAPSystemSearchModel>(Session.Query<SAPSystemSearchModel>().Where(i => i.SAPSystemTypeID != SAPSystemType.SAPApplication), searchText);
            return allSapSystems;
        }

        /// <summary>
        /// Retrieves a complete list of all SAP Object types
        /// </summary>
        [Cache(CacheScope.Server | CacheScope.Database, (int)CacheDuration.OneHour, CacheVariance.Culture)]
        public NameIDInfoI18NCollection GetAllSAPObjectTypes()
        {
            // The Cache attribute keeps this result for one hour, varied by culture. An added or
            // renamed object type may therefore not appear until the entry expires.
            return new NameIDInfoI18NCollection(Session.Query<SAPObjectType>());
        }
	}
}
