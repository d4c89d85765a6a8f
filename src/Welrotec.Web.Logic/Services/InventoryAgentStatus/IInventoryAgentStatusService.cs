/*
 * Declares a disposable logic service that returns inventory agent status models, taking an
 * optional start date.
 */
using System;
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.InventoryAgentStatus
{
    public interface IInventoryAgentStatusService : ILogicService, IDisposable
    {
        /// <summary>
        /// The start date is nullable, unlike the required date pair in the software usage service.
        /// </summary>
        IEnumerable<InventoryAgentStatusModel> GetInventoryAgentStatus(DateTime? startDate);
    }
}
