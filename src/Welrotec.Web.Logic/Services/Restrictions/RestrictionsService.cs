/*
 * Defines a restrictions search service over the compliance database layer, whose search method
 * currently ignores its text and returns no results.
 */
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using System.Collections.Generic;
using GalveTix.Database.API;
using Welrotec.Web.Data;

namespace Welrotec.Web.Logic.Services.Restrictions {
    public class RestrictionsService : LogicServiceBase<IRestrictionsService>, IRestrictionsService {

        public RestrictionsService(IComplianceDatabaseLayer databaseLayer) : base(databaseLayer) {
        }
        public IEnumerable<RestrictionsSearchModel> SearchForRestrictions(string searchText) {
            // Returns a new empty list whatever searchText holds, so callers get no rows rather
            // than null.
            return new List<RestrictionsSearchModel>();
        }
    }
}
