/*
 * Two value-range lookup strategies supply option lists for payment schedule view models. The
 * period-type strategy takes the static PeriodType list and drops the Year entry, giving the same
 * result with or without model metadata. The installment-year strategy asks the installments
 * service for payment schedule years and returns them newest first. It holds that service and
 * disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

using Welrotec.Common.Logging;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;

namespace Welrotec.Web.Logic.Services.PaymentSchedules
{
    /// <summary>
    /// Provides implementations of custom lookup strategies for PaymentSchedule property view models.
    /// </summary>

    /// <summary>
    /// Lookup strategy for PeriodType property of a view model.
    /// </summary>
    public class PaymentSchedulePeriodTypesRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IStaticValueRangeLookupStrategy m_StaticRangeLookupService;

        public PaymentSchedulePeriodTypesRangeLookupStrategy(
            IStaticValueRangeLookupStrategy staticLookup)
        {
            Ensure.ArgumentNotNull("staticLookup", staticLookup);

            m_StaticRangeLookupService = staticLookup;
        }

        public bool SupportsContextFreeLookup 

        {
            get { return true; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Each key from the static lookup is cast to int for the comparison, so keys must be
            // boxed ints. ToList returns a new list, leaving the static lookup's list untouched.
            return m_StaticRangeLookupService.Lookup(typeof(GalveTix.Compliance.Database.API.PeriodType))
                .Where(r => ((int)r.Key) != GalveTix.Compliance.Database.API.PeriodType.Year)
                .ToList();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            return Lookup();
        }

    }

    /// <summary>
    /// Lookup strategy for the Installment year.
    /// </summary>
    public class PaymentScheduleInstallmentYearLookupStrategy : ICustomValueRangeLookupStrategy, IDisposable
    {
        IInstallmentsService m_installmentsService;

        public PaymentScheduleInstallmentYearLookupStrategy(IInstallmentsService installmentsService)
        {
            Ensure.ArgumentNotNull("InstallmentsService", installmentsService);
            m_installmentsService = installmentsService;
        }

        public bool SupportsContextFreeLookup 
        {
            get { return true; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            return null;
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            // Each year string is the display text, and its Convert.ToInt32 value is the key. A
            // YearField that is not numeric would make Convert.ToInt32 throw a FormatException.
            // The ordering is applied to the string values.
            return m_installmentsService.GetAllPaymentScheduleYears()
                .OrderByDescending(v => v.YearField)
                .Select(v => new KeyValuePair<object, string>(Convert.ToInt32(v.YearField), v.YearField))
                .ToList();
        }




        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only a call from Dispose releases the installments service. The field is then set to
        /// null, so a second Dispose does nothing. The finalizer passes false and leaves the
        /// managed service alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (m_installmentsService != null)
                {
                    m_installmentsService.Dispose();
                    m_installmentsService = null;
                }
            }
        }

        ~PaymentScheduleInstallmentYearLookupStrategy()
        {
            Dispose(false);
        }

        #endregion
    }

}
