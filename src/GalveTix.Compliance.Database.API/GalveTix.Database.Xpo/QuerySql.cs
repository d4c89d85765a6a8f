namespace GalveTix.Database.Xpo
{
    /// <summary>
    /// The text of a query of a session, as <see cref="XpoSession.GetSqlFromQuery"/> gives it.
    /// </summary>
    public class QuerySql
    {
        public QuerySql(string tableName, string sql)
        {
            TableName = tableName;
            Sql = sql;
        }

        /// <summary>
        /// The table that the query reads.
        /// </summary>
        public string TableName { get; private set; }

        /// <summary>
        /// The query's text.
        /// </summary>
        public string Sql { get; private set; }
    }
}
