/*
 * Declares a logic service contract with two calls: a text search that yields system search
 * models, and a lookup of every object type as a NameIDInfoI18NCollection.
 */
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Database.Impl.API;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Welrotec.Web.Logic.Services.SAP
{
    public interface ISAPService : ILogicService
    {
        IEnumerable<SAPSystemSearchModel> SearchForSAPSystems(string searchText);
        NameIDInfoI18NCollection GetAllSAPObjectTypes();
    }
}
