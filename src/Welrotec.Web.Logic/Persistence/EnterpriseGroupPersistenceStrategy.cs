#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using Welrotec.Web.Core.Persistence;
using Welrotec.Web.Data.ViewModels;
using GalveTix.Compliance.Database.API;

#endregion

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Persistence strategy for enterprise group domain objects.
    /// </summary>
    /// <typeparam name="TModel">The subtype of <see cref="EnterpriseGroupModel"/> to use.</typeparam>
    public class EnterpriseGroupPersistenceStrategy<TModel> : PersistenceStrategyBase<TModel>
        where TModel : EnterpriseGroupModel, new()
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnterpriseGroupPersistenceStrategy{TModel}"/> class.
        /// </summary>
        /// <param name="databaseLayer">The database layer to use.</param>
        public EnterpriseGroupPersistenceStrategy(IComplianceDatabaseLayer databaseLayer)
            : base(databaseLayer, new MergeConcurrencyStrategy<TModel>())
        {
        }

        /// <summary>
        /// Loads an empty view model.
        /// </summary>
        /// <param name="type">Not used.</param>
        /// <returns>Returns a new empty view model.</returns>
        protected override TModel LoadEmptyCore(int? type)
        {
            // The type argument is ignored; every call returns a fresh default-constructed model,
            // which the new() constraint allows.
            TModel model = new TModel();

            return model;
        }

        /// <summary>
        /// Loads the view model.
        /// </summary>
        /// <param name="key">Primary key to load.</param>
        /// <returns>Returns the view model.</returns>
        protected override TModel LoadCore(int key)
        {
            TModel model = this.Session.GetObjectByKey<TModel>(key);

            return model;
        }

        /// <summary>
        /// Creates a new item in the Compliance database.
        /// </summary>
        /// <param name="model">The view model.</param>
        protected override void CreateCore(TModel model)
        {
            // The insert and the optional comments update share one transaction. Any exception
            // skips ExplicitCommitTransaction, and the finally block only disposes the
            // transaction, so nothing from this method is committed.
            IDbTransaction transaction = Session.DoTransaction(IsolationLevel.Unspecified, false);

            try
            {
                var result = Session.ExecuteProcedure("dbo.GroupExInsertChild", model.ParentGroupID, model.Name);

                // Reads the first value of the first row of the first result set as the new group
                // ID. If that value is not an int, the cast yields null and only the comments step
                // is skipped; the insert is still committed.
                int? newGroupID = result.ResultSet.FirstOrDefault().Rows.FirstOrDefault().Values.FirstOrDefault() as int?;

                if (newGroupID != null)
                {
                    // A null or empty description writes no comments.
                    if (!string.IsNullOrEmpty(model.Description))
                    {
                        // Insert the comments
                        Session.ExecuteProcedure("dbo.GroupExUpdateComments", newGroupID, model.Description);
                    }
                }

                Session.ExplicitCommitTransaction();
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Updates an existing item in the Compliance database.
        /// </summary>
        /// <param name="key">The primary key used to load the existing item.</param>
        /// <param name="model">The view model.</param>
        protected override void UpdateCore(int key, TModel model)
        {
            IDbTransaction transaction = Session.DoTransaction(IsolationLevel.Unspecified, false);

            try
            {
                TModel existing = this.LoadCore(key);
                List<ConcurrencyConflict> conflicts = null;

                // Only a successful merge writes anything. On failure the conflicts are dropped
                // and the throw below leaves the transaction uncommitted.
                if (this.Concurrency.TryMerge(model, model, existing, out conflicts))
                {
                    // See if we need to rename the Group
                    if (existing.Name != model.Name)
                    {
                        // Each field gets its own procedure call, issued only when it differs from
                        // the stored value; the rename runs before the comments update.
                        this.Session.ExecuteProcedure("dbo.GroupExRename", key, model.Name);
                    }

                    // See if we need to change the comments
                    if (existing.Description != model.Description)
                    {
                        this.Session.ExecuteProcedure("dbo.GroupExUpdateComments", key, model.Description);
                    }

                    existing = this.LoadCore(key);
                    this.Session.ExplicitCommitTransaction();
                }
                else
                {
                    throw new NotSupportedException("Handling of concurrency conflicts is not supported.");
                }
            }
            finally
            {
                if (transaction != null)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Deletes an existing item in the Compliance database.
        /// </summary>
        /// <param name="key">The primary key to delete.</param>
        protected override void DeleteCore(int key)
        {
            // The using block disposes the transaction even when the procedure throws, so the
            // commit is reached only after the delete succeeds.
            using (IDbTransaction transaction = Session.DoTransaction(IsolationLevel.Unspecified, false))
            {
                Session.ExecuteProcedure("dbo.GroupDeleteAndChildren", key);
                Session.ExplicitCommitTransaction();
            }
        }
    }
}
