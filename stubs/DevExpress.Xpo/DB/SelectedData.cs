// Replacement for DevExpress XPO's SelectedData (not served by any registry here): the result sets
// that a stored procedure returns, each a list of rows of column values.
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Xpo.DB
{
    /// <summary>
    /// The result sets of a statement or stored procedure.
    /// </summary>
    public class SelectedData
    {
        public SelectedData(params SelectStatementResult[] resultSet)
        {
            ResultSet = resultSet;
        }

        public SelectStatementResult[] ResultSet { get; private set; }
    }

    /// <summary>
    /// One result set: its rows.
    /// </summary>
    public class SelectStatementResult
    {
        public SelectStatementResult(IEnumerable<SelectStatementResultRow> rows)
        {
            Rows = rows.ToArray();
        }

        public SelectStatementResultRow[] Rows { get; private set; }
    }

    /// <summary>
    /// One row of a result set: its column values in column order.
    /// </summary>
    public class SelectStatementResultRow
    {
        public SelectStatementResultRow(object[] values)
        {
            Values = values;
        }

        public object[] Values { get; private set; }
    }
}
