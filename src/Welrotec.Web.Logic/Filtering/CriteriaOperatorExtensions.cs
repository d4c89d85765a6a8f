using System.Collections.Generic;
using DevExpress.Data.Filtering;

namespace Welrotec.Web.Logic.Filtering
{
    /// <summary>
    /// Extensions for building grid and report filters out of criteria.
    /// </summary>
    public static class CriteriaOperatorExtensions
    {
        /// <summary>
        /// Whether the criteria is a condition rather than a null reference (CriteriaOperator compares by value, so this is tested by reference).
        /// </summary>
        public static bool IsNotNullRef(this CriteriaOperator criteria)
        {
            return !ReferenceEquals(criteria, null);
        }

        /// <summary>
        /// The conditions joined with AND where there is more than one; the one condition where there is one; null where there is none.
        /// </summary>
        public static CriteriaOperator AndIfNecessary(this IEnumerable<CriteriaOperator> criteria)
        {
            return CriteriaOperator.And(criteria);
        }

        /// <summary>
        /// The condition as an AND group: itself where it is one, otherwise a group of it alone; null stays null.
        /// </summary>
        public static CriteriaOperator EnsureAndCriteria(this CriteriaOperator criteria)
        {
            if (!criteria.IsNotNullRef())
            {
                return null;
            }
            var group = criteria as GroupOperator;
            return group != null && group.OperatorType == GroupOperatorType.And ? group : new GroupOperator(GroupOperatorType.And, criteria);
        }
    }
}
