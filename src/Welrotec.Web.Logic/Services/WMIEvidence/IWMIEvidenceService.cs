/*
 * Declares a single text search that returns application evidence WMI list models.
 */
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;
using System.Web;

namespace Welrotec.Web.Logic.Services.WMIEvidence
{
    public interface IWMIEvidenceService : ILogicService
    {
        IEnumerable<ApplicationEvidenceWMIListModel> SearchForWMIEvidence(string searchText);
    }
}
