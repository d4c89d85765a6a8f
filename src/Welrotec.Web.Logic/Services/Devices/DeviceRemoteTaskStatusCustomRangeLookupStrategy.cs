/*
 * Builds the list of TaskStatus.TaskType values offered for device remote task status. It takes
 * the enum's keys and labels from the resource lookup, removes ten remote-inventory task types,
 * and sorts the rest by label in the current culture. Both Lookup overloads yield the same list,
 * and the metadata argument is not used. The strategy uses
 * IResourceValueRangeLookupStrategy.LookupForEnum rather than a static value lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using GalveTix.Compliance.Database.API;

using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.Devices
{
    public class DeviceRemoteTaskStatusCustomRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        #region Fields
        /// <summary>
        /// Holds the enum values themselves, so each key from LookupForEnum is cast back to
        /// TaskStatus.TaskType before the membership test. Adding a value here hides that task type
        /// from the list.
        /// </summary>
        private static readonly HashSet<TaskStatus.TaskType> _excludedRange = new HashSet<TaskStatus.TaskType>(new[]
                                                                                   {
                                                                                       TaskStatus.TaskType.Remote_Inventory_Files_Cataloguing
                                                                                   ,   TaskStatus.TaskType.Remote_Inventory_ISO_Reader
                                                                                   ,   TaskStatus.TaskType.Remote_Inventory_Native_dmidecode
                                                                                   ,   TaskStatus.TaskType.Remote_Inventory_Native_MacOSXSA
                                                                                   ,   TaskStatus.TaskType.Remote_Inventory_Native_SPARCPrtconf
                                                                                   ,   TaskStatus.TaskType.Remote_Inventory_Native_SaplingExec
                                                                                   ,   TaskStatus.TaskType.Remote_Inventory_Native_SUNOSSA
                                                                                   ,   TaskStatus.TaskType.Remote_Inventory_Product_Specific_Swidtag_Tag_And_Folders
                                                                                   ,   TaskStatus.TaskType.Remote_Inventory_Product_Specific_Swidtag
                                                                                   ,   TaskStatus.TaskType.Remote_Inventory_Product_Specific_White_Box_AIX
                                                                                        });

        /// <summary>
        /// The injected resource lookup, read only by Lookup to fetch the enum's key and label
        /// pairs.
        /// </summary>
        private IResourceValueRangeLookupStrategy _resourceLookup;
        #endregion

        #region Constructors
        public DeviceRemoteTaskStatusCustomRangeLookupStrategy(IResourceValueRangeLookupStrategy resourceLookup)
        {
            Welrotec.Web.Core.Ensure.ArgumentNotNull("resourceLookup", resourceLookup);
            _resourceLookup = resourceLookup;
        }
        #endregion

        #region ICustomValueRangeLookupStrategy Members

        /// <summary>
        /// A flag indicating that the lookup strategy does not support context free lookup
        /// </summary>
        public bool SupportsContextFreeLookup { get { return false; } }

        /// <summary>
        /// Performs the lookup and any expensive database caching work that may be required
        /// </summary>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Filtering runs before sorting, so only the remaining entries are ordered. OrderBy is
            // stable, so labels that compare equal keep the order LookupForEnum produced.
            // StringComparer.CurrentCulture makes the order follow the culture of the thread
            // running the request, so accented or non-Latin labels can sort differently under
            // different cultures.
            return _resourceLookup.LookupForEnum(typeof(TaskStatus.TaskType))
                                        .Where(kvp => !_excludedRange.Contains((TaskStatus.TaskType)kvp.Key))
                                        .OrderBy(kvp => kvp.Value, StringComparer.CurrentCulture)
                                        .ToList();
        }

        /// <summary>
        /// A metadata-based signature for the lookup.
        /// </summary>
        /// <param name="metadata"></param>
        /// <returns></returns>
        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // The metadata argument plays no part, so a null value here gives the same list as the
            // parameterless call.
            return Lookup();
        }

        #endregion
    }
}
