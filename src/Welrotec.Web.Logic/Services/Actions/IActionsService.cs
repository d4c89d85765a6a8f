/*
 * Declares the actions service: listing, loading for edit or copy, saving and deleting
 * ActionsEditModel records, plus checks for duplicate names and for whether an action belongs to a
 * rule.
 */
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Actions
{
    public interface IActionsService : ILogicService
	{
        ActionsEditModel GetEmptyActionForEdit();
		IEnumerable<ActionsListModel> GetActionsList();
	    void SaveAction(ActionsEditModel model);
	    void DeleteAction(int? id);
	    ActionsEditModel GetActionForEdit(int? id, bool isCopy);
	    bool IsActionNameExists(string actionName, int actionID);
        void SetupPortsForModel(ActionsEditModel model);
		bool IsPartOfARule(int id);
	}
}
