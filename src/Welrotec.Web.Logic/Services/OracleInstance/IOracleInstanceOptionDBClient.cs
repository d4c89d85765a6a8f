/*
 * Synchronous, disposable client that looks up feature usage by instance id and option software
 * title id.
 */
using System;
using Welrotec.Web.Data.ViewModels.OracleInstance;

namespace Welrotec.Web.Logic.Services.OracleInstance
{
    public interface IOracleInstanceOptionDBClient : IDisposable
    {
        OracleInstanceOptionFeatureUsageModel GetFeatureUsage(int instanceId, int optionSoftwareTitleId);
    }
}
