using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// A persistence strategy whose edit model maps to one stored row: the model's key (its property marked
    /// with <see cref="KeyAttribute"/>) is the row's key, and the strategy maps the values between them.
    /// </summary>
    /// <typeparam name="TModel">The edit model.</typeparam>
    /// <typeparam name="TTable">The persistent class of the row.</typeparam>
    public abstract class SimplePersistenceStrategy<TModel, TTable> : PersistenceStrategyBase<TModel>
        where TModel : new()
        where TTable : new()
    {
        private static readonly PropertyInfo s_ModelKey = typeof(TModel).GetProperties().FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute), true));
        private static readonly PropertyInfo s_RowKey = typeof(TTable).GetProperties().FirstOrDefault(p => p.IsDefined(typeof(DevExpress.Xpo.KeyAttribute), true));

        protected SimplePersistenceStrategy(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        protected abstract void MapToModel(TTable obj, TModel model);

        protected abstract void MapFromModel(TModel model, TTable obj);

        /// <summary>
        /// The stored row with the key.
        /// </summary>
        protected virtual TTable DoLoad(int key)
        {
            TTable obj = Session.GetObjectByKey<TTable>(key);
            if (obj == null)
            {
                throw new InvalidOperationException(string.Format("{0} {1} does not exist.", typeof(TTable).Name, key));
            }
            return obj;
        }

        /// <summary>
        /// Stores the row, and gives the model the row's key.
        /// </summary>
        protected virtual void DoSave(TModel model, TTable obj)
        {
            Session.Save(obj);
            if (s_ModelKey != null && s_RowKey != null)
            {
                s_ModelKey.SetValue(model, Convert.ChangeType(s_RowKey.GetValue(obj), s_ModelKey.PropertyType));
            }
        }

        /// <summary>
        /// Deletes the stored row with the key.
        /// </summary>
        protected virtual void DoDelete(int key)
        {
            Session.Delete(DoLoad(key));
        }

        protected virtual void AfterSave(TModel model)
        {
        }

        protected virtual void AfterDelete()
        {
        }

        protected override TModel LoadEmptyCore(int? type = null)
        {
            return new TModel();
        }

        protected override TModel LoadCore(int key)
        {
            var model = new TModel();
            MapToModel(DoLoad(key), model);
            return model;
        }

        protected override void CreateCore(TModel model)
        {
            var obj = new TTable();
            MapFromModel(model, obj);
            DoSave(model, obj);
            AfterSave(model);
        }

        protected override void UpdateCore(int key, TModel model)
        {
            TTable obj = DoLoad(key);
            MapFromModel(model, obj);
            DoSave(model, obj);
            AfterSave(model);
        }

        protected override void DeleteCore(int key)
        {
            DoDelete(key);
            AfterDelete();
        }
    }
}
