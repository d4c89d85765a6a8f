/*
 * Plain settable data holder with no logic, describing one custom property: its id, its display
 * and property names, its CLR type, table and id-column names held as strings, and optional
 * drop-down items in DataSource.
 */
using System;
using System.Collections.Generic;

namespace Welrotec.Web.Logic.Persistence
{
    public class CustomPropertyMetadata
    {
        public int PropertyId { get; set; }

        public string DisplayName { get; set; }

        public string PropertyName { get; set; }

        public Type PropertyType { get; set; }

        public string ObjectIDName { get; set; }

        public string PropertyIdName { get; set; }

        public string PropertyTable { get; set; }

        public string PropertyValueTable { get; set; }

        public IEnumerable<CustomPropertyDropDownItem> DataSource { get; set; }
    }
}
