using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Access to the rows of one table of the compliance database.
    /// </summary>
    /// <typeparam name="TEntity">The persistent class of the table's rows.</typeparam>
    public abstract class TableBase<TEntity>
    {
        protected TableBase(XpoSession session)
        {
            Session = session;
        }

        protected XpoSession Session { get; private set; }

        public IList<TEntity> GetAll()
        {
            return Session.Query<TEntity>().ToList();
        }

        public void Save(TEntity entity)
        {
            Session.Save(entity);
        }
    }
}
