using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Logic.Services.ValueRanges
{
    /// <summary>
    /// The value ranges that the data resources hold.
    /// </summary>
    public interface IResourceValueRangesService : ILogicService, IResourceValueRangeLookupStrategy
    {
    }
}
