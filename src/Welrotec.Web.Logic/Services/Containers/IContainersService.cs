using Welrotec.Web.Data.ViewModels.Containers;
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Services.Containers
{
    /// <summary>
    /// IsFeatureEnabled reports the configuration option that governs the container page.
    /// GetAllContainers takes no such flag itself.
    /// </summary>
    public interface IContainersService : ILogicService, IDisposable
    {
        /// <summary>
        /// Tells Container page if its feature enabled or not
        /// </summary>
        /// <returns>boolean based on config option</returns>
        bool IsFeatureEnabled();

        /// <summary>
        /// Get list of all the containers
        /// </summary>
        /// <returns>List of containers</returns>
        IEnumerable<ContainerListModel> GetAllContainers();


    }

}
