using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Xpo;
using GalveTix.Database.API;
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

        /// <summary>
        /// Stores the row. A row marked as updated takes the place of the stored row with its key, as an UPDATE
        /// of that row does.
        /// </summary>
        public void Save(TEntity entity)
        {
            var row = entity as DatabaseObject;
            if (row != null && row.ModifyState == DatabaseObject.ModifyStates.Updated)
            {
                PropertyInfo keyProperty = typeof(TEntity).GetProperties().First(p => p.IsDefined(typeof(KeyAttribute), true));
                object stored = Session.GetObjectByKey<TEntity>(keyProperty.GetValue(entity));
                if (stored != null && !ReferenceEquals(stored, entity))
                {
                    Session.Delete(stored);
                }
            }
            Session.Save(entity);
        }

        /// <summary>
        /// Stores the rows, and deletes those marked to be deleted.
        /// </summary>
        public void SaveAll(IEnumerable<TEntity> entities)
        {
            foreach (TEntity entity in entities)
            {
                var row = entity as DatabaseObject;
                if (row != null && row.ModifyState == DatabaseObject.ModifyStates.Deleted)
                {
                    Session.Delete(entity);
                }
                else
                {
                    Session.Save(entity);
                }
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
