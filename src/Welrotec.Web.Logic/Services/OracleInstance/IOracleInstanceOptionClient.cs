/*
 * Declares an asynchronous, disposable client that returns option feature usage for a request
 * model.
 */
using System;
using System.Threading.Tasks;
using Welrotec.Web.Data.ViewModels.OracleInstance;

namespace Welrotec.Web.Logic.Services.OracleInstance
{
    public interface IOracleInstanceOptionClient : IDisposable
    {
        Task<OracleInstanceOptionFeatureUsageModel> GetFeatureUsage(OracleOptionFeatureUsageApiModel model);
    }
}
