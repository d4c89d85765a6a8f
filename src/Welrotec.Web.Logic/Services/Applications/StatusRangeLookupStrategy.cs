/*
 * Offers the SoftwareTitleAction values as status choices for an application edit form. The values
 * come from the static value range lookup and are trimmed by the application's state: when the
 * parent model reports installed assets, the Canceled action is removed. Only the metadata
 * overload works.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Logic.Services.Applications
{
    public class StatusRangeLookupStrategy : ICustomValueRangeLookupStrategy
    {
        private IStaticValueRangeLookupStrategy m_StaticLookup;

        public StatusRangeLookupStrategy(IStaticValueRangeLookupStrategy staticLookup)
        {
            Ensure.ArgumentNotNull("staticLookup", staticLookup);

            m_StaticLookup = staticLookup;
        }

        public bool SupportsContextFreeLookup
        {
            get
            {
                return false;
            }
        }

        public IList<KeyValuePair<object, string>> Lookup()
        {
            throw new NotImplementedException();
        }

        public IList<KeyValuePair<object, string>> Lookup(ModelMetadata metadata)
        {
            IList<KeyValuePair<object, string>> list = m_StaticLookup.Lookup(typeof(SoftwareTitleAction), null, null);

            // cannot cancel an application if there are still assets referencing it.
            var appModel = (ApplicationEditModel)metadata.GetParentModel();
            // appModel comes from casting the parent model, which must be an ApplicationEditModel
            // or the cast throws. With Installed at 0 every action is kept, while Installed at 3
            // drops Canceled.
            if (appModel.Installed > 0)
            {
                // The removal depends on the list keys being boxed SoftwareTitleAction values,
                // because Object.Equals compares type as well as value.
                list =
                    list.Where( p => !Object.Equals(p.Key, SoftwareTitleAction.Canceled)).ToList();
            }

            return list;
        }
    }
}
