using System;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core;
using Welrotec.Web.Core.Persistence;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Base of the persistence strategies whose edit models can also be loaded for several objects at
    /// once and refreshed with the volatile values of the stored object.
    /// </summary>
    public abstract class DynamicPersistenceStrategy<TModel> : PersistenceStrategyBase<TModel> where TModel : class
    {
        protected DynamicPersistenceStrategy(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer)
        {
        }

        /// <summary>
        /// One model for editing the given objects together.
        /// </summary>
        public TModel LoadMultiple(int[] keys)
        {
            Ensure.ArgumentNotNull("keys", keys);

            return Loaded(LoadMultipleCore(keys));
        }

        /// <summary>
        /// Takes into the model the values of the stored object that change without the model.
        /// </summary>
        public void RefreshModel(TModel model)
        {
            Ensure.ArgumentNotNull("model", model);
            RefreshModelCore(model);
        }

        protected virtual TModel LoadMultipleCore(int[] keys)
        {
            throw new NotSupportedException(GetType().Name + " does not edit several objects at once.");
        }

        protected virtual void RefreshModelCore(TModel model)
        {
        }

        protected override void DeleteCore(int key)
        {
            throw new NotSupportedException(GetType().Name + " does not delete: its service does.");
        }
    }
}
