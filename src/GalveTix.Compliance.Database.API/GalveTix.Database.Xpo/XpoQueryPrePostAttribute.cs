using System;

namespace GalveTix.Database.Xpo
{
    /// <summary>
    /// The SQL run before and after the queries of a persistent class, with the parameters of its placeholders.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class XpoQueryPrePostAttribute : Attribute
    {
        public XpoQueryPrePostAttribute(string preSql, string postSql, object[] parameters)
        {
            PreSql = preSql;
            PostSql = postSql;
            Parameters = parameters ?? new object[0];
        }

        public string PreSql { get; private set; }

        public string PostSql { get; private set; }

        public object[] Parameters { get; private set; }
    }
}
