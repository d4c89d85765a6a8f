using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.Web.Logic.Services.Computers
{
    /// <summary>
    /// A strategy which determines what fields are shown for a ComplianceComputerID
    /// </summary>
    public class ComplianceComputerNameRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IComputersService m_ComputersService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ComplianceComputerNameRangeLookupStrategy"/> class.
        /// </summary>
        /// <param name="computersService">The computers service.</param>
        public ComplianceComputerNameRangeLookupStrategy(IComputersService computersService)
        {
            Ensure.ArgumentNotNull("computersService", computersService);

            m_ComputersService = computersService;
        }

        /// <summary>
        /// Gets a value indicating whether [supports context free lookup].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [supports context free lookup]; otherwise, <c>false</c>.
        /// </value>
        public bool SupportsContextFreeLookup
        {
            // The lookup needs the view data carried by ModelMetadata, so only Lookup(metadata)
            // works and the parameterless overload throws.
            get { return false; }
        }

        /// <summary>
        /// Lookups this instance.
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Lookups the specified metadata.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup(System.Web.Mvc.ModelMetadata metadata)
        {
            IList<KeyValuePair<object, string>> relatedComputerList = new List<KeyValuePair<object, string>>();
            
            // A missing "Model_ViewData" entry throws here. A missing "ComplianceComputerID" entry
            // reads as null and yields an empty list.
            var viewData = (System.Web.Mvc.ViewDataDictionary)metadata.AdditionalValues["Model_ViewData"];
            var computerID = (int?)viewData["ComplianceComputerID"];

            if (computerID.HasValue)
            {
                relatedComputerList =
                    m_ComputersService.GetRelatedComputers(computerID.Value).Select(r => new KeyValuePair<object, string>(r.Key, r.Value)).ToList();
                
                var computerToAdd = new KeyValuePair<object, string>(computerID.Value,
                                                m_ComputersService.GetComputerNameByID(computerID.Value));

                // The computer itself is appended after its related computers, so it is always the
                // last entry.
                relatedComputerList.Add(computerToAdd);
            }
            else
            {
                relatedComputerList = new List<KeyValuePair<object, string>>();
            }
            
            return relatedComputerList;
        }
    }
}
