using System.Collections.Generic;
using System.Linq;

using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels.Beacons;

namespace Welrotec.Web.Logic.Services.IMSettings.FileScans
{
    /// <summary>
    /// Resolver to aid Include/Exclude File Path options.
    /// </summary>
    /// <typeparam name="TPlatformDirectory">The type of platform directory object.</typeparam>
    public interface IFileScanDirectoryResolver<TPlatformDirectory>
        where TPlatformDirectory : IPlatformDirectory, new()
    {
        /// <summary>
        /// Gets the resolver type.
        /// </summary>
        /// <value>
        /// The resolver type.
        /// </value>
        FileScanDirectoryResolverType ResolverType { get; }

        /// <summary>
        /// Converts the flat list to directory list.
        /// </summary>
        /// <param name="flattenedDirectories">The flattened directories.</param>
        /// <returns>A list of directory objects.</returns>
        List<TPlatformDirectory> ConvertToDirectoryList(string flattenedDirectories);

        /// <summary>
        /// Converts a platform directory objects into the flat list.
        /// </summary>
        /// <param name="directoryList">The directory list.</param>
        /// <returns>A flattened directory list.</returns>
        string ConvertToFlattenedDirectories(IEnumerable<TPlatformDirectory> directoryList);

        /// <summary>
        /// Resolves the option from the directory list.
        /// </summary>
        /// <param name="directoryList">The directory list.</param>
        /// <returns>The option that addresses the directory list.</returns>
        FileScanOption ResolveOptionFromDirectoryList(IEnumerable<TPlatformDirectory> directoryList);

        /// <summary>
        /// Applies the option on the directory list.
        /// </summary>
        /// <param name="option">The option.</param>
        /// <param name="directoryList">The directory list.</param>
        /// <returns>The directory list with the applied option.</returns>
        IEnumerable<TPlatformDirectory> ApplyOption(FileScanOption option, IEnumerable<TPlatformDirectory> directoryList);

        /// <summary>
        /// Adds the default directories.
        /// </summary>
        /// <param name="directoryList">The directory list.</param>
        /// <returns>The directory list with the defaults.</returns>
        IEnumerable<TPlatformDirectory> AddDefaultDirectories(IEnumerable<TPlatformDirectory> directoryList);

        /// <summary>
        /// Removes the default directories.
        /// </summary>
        /// <param name="directoryList">The directory list.</param>
        /// <returns>The directory list without the defaults.</returns>
        IEnumerable<TPlatformDirectory> RemoveDefaultDirectories(IEnumerable<TPlatformDirectory> directoryList);
    }

    /// <summary>
    /// Indicates the file scan resolver type.
    /// </summary>
    public enum FileScanDirectoryResolverType
    {
        /// <summary>
        /// Values are implicit, so Include is 0 and Exclude is 1. ResolverType on a resolver
        /// reports which of the two it handles.
        /// </summary>
        Include,

        /// <summary>
        /// Adding a member before this one would change Exclude's underlying value.
        /// </summary>
        Exclude
    }
}
