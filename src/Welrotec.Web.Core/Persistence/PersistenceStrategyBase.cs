using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// Base of the persistence strategies: the model's key (its property marked with
    /// <see cref="KeyAttribute"/>) tells a new object from an existing one, and loaded edit models
    /// remember their values so that a later save can be merged with others' changes.
    /// </summary>
    public abstract class PersistenceStrategyBase<TModel> : IPersistenceStrategy<TModel>
    {
        private static readonly PropertyInfo s_KeyProperty = typeof(TModel).GetProperties().FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute), true));

        protected PersistenceStrategyBase(IComplianceDatabaseLayer databaseLayer)
            : this(databaseLayer, new MergeConcurrencyStrategy<TModel>())
        {
        }

        protected PersistenceStrategyBase(IComplianceDatabaseLayer databaseLayer, IConcurrencyStrategy<TModel> concurrency)
        {
            Ensure.ArgumentNotNull("databaseLayer", databaseLayer);
            Ensure.ArgumentNotNull("concurrency", concurrency);

            DatabaseLayer = databaseLayer;
            Concurrency = concurrency;
        }

        protected IComplianceDatabaseLayer DatabaseLayer { get; private set; }

        protected XpoSession Session
        {
            get { return DatabaseLayer.GetXpoSession(); }
        }

        protected IConcurrencyStrategy<TModel> Concurrency { get; private set; }

        public TModel LoadEmpty(int? type = null)
        {
            return Loaded(LoadEmptyCore(type));
        }

        public TModel Load(int key)
        {
            return Loaded(LoadCore(key));
        }

        public void Save(TModel model)
        {
            Ensure.ArgumentNotNull("model", model);

            int key = s_KeyProperty == null ? 0 : Convert.ToInt32(s_KeyProperty.GetValue(model) ?? 0);
            if (IsNew(model))
            {
                CreateCore(model);
            }
            else
            {
                UpdateCore(key, model);
            }
            Loaded(model);
        }

        /// <summary>
        /// Creates the model as a new object.
        /// </summary>
        public void Create(TModel model)
        {
            Ensure.ArgumentNotNull("model", model);

            CreateCore(model);
            Loaded(model);
        }

        public void Delete(int key)
        {
            DeleteCore(key);
        }

        /// <summary>
        /// A new, empty model; by default one made by the model's parameterless constructor.
        /// </summary>
        protected virtual TModel LoadEmptyCore(int? type = null)
        {
            return Activator.CreateInstance<TModel>();
        }

        protected abstract TModel LoadCore(int key);

        protected abstract void CreateCore(TModel model);

        protected abstract void UpdateCore(int key, TModel model);

        protected abstract void DeleteCore(int key);

        /// <summary>
        /// Whether Save creates the model rather than updating it: by default, when its key is not yet set.
        /// </summary>
        protected virtual bool IsNew(TModel model)
        {
            return s_KeyProperty == null || Convert.ToInt32(s_KeyProperty.GetValue(model) ?? 0) == 0;
        }

        /// <summary>
        /// Adds to the collection the persistent rows of a list's changes, each marked with its change: the added
        /// rows as inserted, the updated ones as updated and the removed ones as deleted. A row both updated and
        /// removed is only deleted; a removed row that was never stored (its key being the default) is left out.
        /// </summary>
        protected void MapChangesToPersistentCollection<TKey, TRowModel, TEntity>(
            ListChanges<TKey, TRowModel> changes,
            Func<TRowModel, TKey> key,
            Func<TRowModel, DatabaseObject.ModifyStates, TEntity> map,
            List<TEntity> collection)
        {
            var removed = new HashSet<TKey>(changes.Removed.Select(key));
            collection.AddRange(changes.Added.Select(m => map(m, DatabaseObject.ModifyStates.Inserted)));
            collection.AddRange(changes.Updated.Where(m => !removed.Contains(key(m))).Select(m => map(m, DatabaseObject.ModifyStates.Updated)));
            collection.AddRange(changes.Removed.Where(m => !EqualityComparer<TKey>.Default.Equals(key(m), default(TKey))).Select(m => map(m, DatabaseObject.ModifyStates.Deleted)));
        }

        protected static TModel Loaded(TModel model)
        {
            var editModel = model as EditModelBase;
            if (editModel != null)
            {
                editModel.AcceptChanges();
            }
            return model;
        }
    }
}
