/*
 * Connects a callback list control to IEnterpriseGroupsService. GetDataBinder wraps a column name
 * and the service in a private binder, and the binder forwards paging, filter and by-value
 * requests to the service. For every request, the binder first asks the service for the column
 * options SQL of its column and passes that text along, so the bound column shapes what is
 * searched.
 */
namespace Welrotec.Web.Logic.Services.EnterpriseGroups
{
    using System.Collections.Generic;

    using global::Welrotec.Web.Core.Models;

    /// <summary>
    /// Custom strategy to look up callback control values for the <see cref="IEnterpriseGroupsService"/>.
    /// </summary>
    public class EnterpriseGroupsCallbackLookupStrategy : ICallbackControlLookupStrategy
    {
        private readonly IEnterpriseGroupsService m_enterpriseGroupsService;

        public EnterpriseGroupsCallbackLookupStrategy(IEnterpriseGroupsService enterpriseGroupsService)
        {
            m_enterpriseGroupsService = enterpriseGroupsService;
        }

        /// <summary>
        /// Gets a data binder object that is customised to suite <see cref="IEnterpriseGroupsService"/>
        /// </summary>
        /// <param name="data">a column name</param>
        /// <returns></returns>
        public ICallbackControlDevExpressListBinder GetDataBinder(object data)
        {
            // The data argument is cast straight to string, so a non-string value throws
            // InvalidCastException here, while null passes through as a null column name.
            return new EnterpriseGroupsDevExpressListBinder((string)data, m_enterpriseGroupsService);
        }

        private class EnterpriseGroupsDevExpressListBinder : ICallbackControlDevExpressListBinder
        {
            private readonly string m_columnName;

            private readonly IEnterpriseGroupsService m_enterpriseGroupsService;

            public EnterpriseGroupsDevExpressListBinder(string columnmName, IEnterpriseGroupsService enterpriseGroupsService)
            {
                m_columnName = columnmName;
                m_enterpriseGroupsService = enterpriseGroupsService;
            }

            public IList<KeyValuePair<object, string>> ItemsRequestedByFilterCondition(int beginIndex, int endIndex, string filter)
            {
                return m_enterpriseGroupsService.GetItemsRequestedByFilterCondition(beginIndex, endIndex, filter, GetColumnOptionsSql());
            }

            public IList<KeyValuePair<object, string>> ItemRequestedByValue(object value)
            {
                // A null value returns a null list without calling the service, so callers must
                // handle a null result.
                if (value == null)
                {
                    return null;
                }

                return m_enterpriseGroupsService.GetItemRequestedByValue(value, GetColumnOptionsSql());
            }

            private string GetColumnOptionsSql()
            {
                return m_enterpriseGroupsService.GetSearchTypeColumnOptionsSql(m_columnName);
            }
        }
    }
}
