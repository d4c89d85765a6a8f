/*
 * Base class for the beacon persistence strategies. It keeps the beacon policy logic passed in by
 * each subclass, and it increments the policy revision in the AfterSave and AfterDelete hooks, so
 * changes made through these strategies bump the policy revision.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Persistence;
using GalveTix.Database.API;
using GalveTix.Compliance.Logic.Core.Impl;

namespace Welrotec.Web.Logic.Persistence
{
    /// <summary>
    /// Overridden from SimplePersistenceStrategy to follow the structure alreay in SAM
    /// </summary>
    public abstract class BeaconRelatedPersistenceStrategyBase<TModel, TTable> : SimplePersistenceStrategy<TModel, TTable>
        where TModel : IEditObject, new()
        where TTable : new()
    {
        protected internal readonly IBeaconPolicyLogic _BeaconPolicyLogic;
        
        public BeaconRelatedPersistenceStrategyBase(IComplianceDatabaseLayer databaseLayer, IBeaconPolicyLogic beaconPolicyLogic)
            :base(databaseLayer)
        {
            _BeaconPolicyLogic = beaconPolicyLogic;
        }

        /// <summary>
        /// A null record ID is ignored, and no delete is attempted.
        /// </summary>
        public void DeleteRecord(int? recordID)
        {
            if ( recordID.HasValue )
                Delete(recordID.Value);
        }

        protected override void AfterSave(TModel model)
        {
            _BeaconPolicyLogic.IncrementRevision();
        }
        protected override void AfterDelete()
        {
            _BeaconPolicyLogic.IncrementRevision();
        }
    }
}
