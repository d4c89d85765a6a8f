/*
 * Declares a warnings service whose one call returns the system shutdown messages as
 * SystemShutdownI18N items.
 */
using Welrotec.Web.Data.ViewModels;
using System.Collections.Generic;
using GalveTix.Compliance.Database.Impl.API;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Warnings
{
    public interface IWarningsService : ILogicService
    {
        IEnumerable<SystemShutdownI18N> GetShutdownMessages();
    }
}
