/*
 * Supplies metric choices for a license edit form, and only with model context.
 * SupportsContextFreeLookup is false, and the parameterless Lookup throws. The metadata overload
 * returns the metrics for LicenseTypeID 16 or 17 when the parent model is a LicenseEditModel; in
 * every other case it returns an empty list.
 */
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Core;
using System.Collections.Generic;
using Welrotec.Web.Core.Models;
using System.Web.Mvc;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Licenses
{
    public class OracleLicenseTypeMetricRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private ILicensesService m_licenseService;

        public OracleLicenseTypeMetricRangeLookupStrategy(ILicensesService licenseService)
        {
            Ensure.ArgumentNotNull("licenseService", licenseService);

            m_licenseService = licenseService;
        }

        public bool SupportsContextFreeLookup
        {
            get { return false; }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            // Not supported; callers must use the metadata overload.
            throw new System.NotSupportedException();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            var result = new List<KeyValuePair<object, string>>();
            // The 'as' cast gives null for any other parent model type, which leaves the result
            // empty.
            LicenseEditModel editModel = metadata.GetParentModel() as LicenseEditModel;
            if (editModel != null)
            {
                switch (editModel.LicenseTypeID)
                {
                    // Both type ids share one branch and pass their own id to the service; other
                    // ids leave the list empty.
                    case 16:
                    case 17:
                        var metrics = m_licenseService.GetAllSoftwareLicenseMetric(editModel.LicenseTypeID);
                        // Each entry is keyed by SoftwareLicenseMetricID and labelled with Name.
                        result = metrics.Select(r => new KeyValuePair<object, string>(r.SoftwareLicenseMetricID, r.Name)).ToList();
                        break;
                }
            }
            return result;
        }
    }
}
