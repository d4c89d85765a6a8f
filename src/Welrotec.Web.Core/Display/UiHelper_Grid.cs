using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;
using DevExpress.Xpo;

namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// What the grids of the web UI show of their rows.
    /// </summary>
    public static class UiHelper_Grid
    {
        /// <summary>
        /// The columns of a grid's rows that the grid does not need: the properties of the rows' class that are not
        /// among the columns shown, or, where these are not given, those that the class marks as not to be shown
        /// (<see cref="ScaffoldColumnAttribute"/> false). The key is always needed.
        /// </summary>
        /// <param name="controllerContext">The context of the controller whose grid it is.</param>
        /// <param name="model">The grid's rows (a list of their class).</param>
        /// <param name="shownColumns">The columns that the grid shows, or null for the columns that the class shows.</param>
        public static IEnumerable<string> GetGridUnnecessaryColumns(ControllerContext controllerContext, IList model, IEnumerable<string> shownColumns)
        {
            Ensure.ArgumentNotNull("controllerContext", controllerContext);
            Ensure.ArgumentNotNull("model", model);

            Type rowType = model.GetType().GetGenericArguments().FirstOrDefault() ?? typeof(object);
            var shown = shownColumns == null ? null : new HashSet<string>(shownColumns, StringComparer.OrdinalIgnoreCase);
            return rowType.GetProperties()
                .Where(prop => prop.CanRead && prop.GetIndexParameters().Length == 0 && !prop.IsDefined(typeof(DevExpress.Xpo.KeyAttribute), true))
                .Where(prop => shown != null
                    ? !shown.Contains(prop.Name)
                    : prop.GetCustomAttributes(typeof(ScaffoldColumnAttribute), true).Cast<ScaffoldColumnAttribute>().Any(attr => !attr.Scaffold))
                .Select(prop => prop.Name)
                .ToList();
        }
    }
}
