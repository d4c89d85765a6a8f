/*
 * Declares a disposable logic service that returns software usage records for a given date range.
 */
using System;
using System.Collections.Generic;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.IMSoftwareUsage
{
    public interface IIMSoftwareUsageService : ILogicService, IDisposable
    {
        /// <summary>
        /// Both bounds are non-nullable DateTime values, so a caller must always supply a start and
        /// an end.
        /// </summary>
        IEnumerable<IMSoftwareUsageModel> GetSoftwareUsageRecords(DateTime startDate, DateTime endDate);
    }
}
