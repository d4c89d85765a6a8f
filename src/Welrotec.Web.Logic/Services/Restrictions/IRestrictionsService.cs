/*
 * Declares one free-text search that returns restriction search models.
 */
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Restrictions
{
    public interface IRestrictionsService : ILogicService
    {
        IEnumerable<RestrictionsSearchModel> SearchForRestrictions(string searchText);
    }
}
