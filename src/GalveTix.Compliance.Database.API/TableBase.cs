using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Access to the rows of one table of the compliance database.
    /// </summary>
    /// <typeparam name="TEntity">The persistent class of the table's rows.</typeparam>
    /// <typeparam name="TCollection">The collection that holds a set of its rows.</typeparam>
    public abstract class TableBase<TEntity, TCollection> where TCollection : List<TEntity>, new()
    {
        protected TableBase(XpoSession session)
        {
            Session = session;
        }

        protected XpoSession Session { get; private set; }

        public TCollection GetAll()
        {
            return Collect(Session.Query<TEntity>());
        }

        public void Save(TEntity entity)
        {
            Session.Save(entity);
        }

        public void SaveAll(IEnumerable<TEntity> entities)
        {
            foreach (TEntity entity in entities)
            {
                Session.Save(entity);
            }
        }

        /// <summary>
        /// Deletes the rows.
        /// </summary>
        protected void Remove(IEnumerable<TEntity> rows)
        {
            foreach (TEntity row in rows.ToList())
            {
                Session.Delete(row);
            }
        }

        protected static TCollection Collect(IEnumerable<TEntity> rows)
        {
            var collection = new TCollection();
            collection.AddRange(rows);
            return collection;
        }
    }

    /// <summary>
    /// Access to the rows of one table of the compliance database, collected in lists.
    /// </summary>
    public abstract class TableBase<TEntity> : TableBase<TEntity, List<TEntity>>
    {
        protected TableBase(XpoSession session)
            : base(session)
        {
        }
    }
}
