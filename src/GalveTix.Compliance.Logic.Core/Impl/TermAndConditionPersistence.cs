/*
 * Loads one contract's terms and conditions into adapter entries marked Unchanged, and writes back
 * only the entries whose modify state says otherwise. Each written entry is looked up by its ID,
 * then deleted, created or updated, with deletions and creations recorded through a history writer
 * bound to contracts. After a create or update, the stored ID is copied back into the adapter
 * entry.
 */
using System.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Compliance.Logic.Core.API;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// Loads and saves the terms and conditions of contracts.
    /// </summary>
    public class TermAndConditionPersistence
    {
        private readonly XpoSession m_Session;
        /// <summary>
        /// Writes history for the contract entity, so every record is keyed by the contract ID
        /// rather than by the term's ID.
        /// </summary>
        private readonly ComplianceHistoryWriter m_History;

        public TermAndConditionPersistence(IComplianceDatabaseLayer databaseLayer)
        {
            m_Session = databaseLayer.GetXpoSession();
            m_History = new ComplianceHistoryWriter(m_Session, "Contract");
        }

        /// <summary>
        /// The terms and conditions of the contract.
        /// </summary>
        public ContractRelatedTermsAndConditionsPropertyAdapter GetRelatedTermsAndConditions(int contractID)
        {
            var adapter = new ContractRelatedTermsAndConditionsPropertyAdapter(contractID);
            // Ordering by ID gives the same list order on every load.
            foreach (TermAndCondition term in m_Session.Query<TermAndCondition>().Where(t => t.ContractID == contractID).OrderBy(t => t.TermAndConditionID))
            {
                // Each entry starts Unchanged, so the save skips it until an edit changes its
                // state.
                adapter.RelatedTermsAndConditions.Add(new TermAndConditionPropertyAdapter
                {
                    TermAndConditionID = term.TermAndConditionID,
                    ContractID = term.ContractID,
                    TermAndConditionTypeID = term.TermAndConditionTypeID,
                    Description = term.Description,
                    Comments = term.Comments,
                    DocReference = term.DocReference,
                    BeginDate = term.BeginDate,
                    EndDate = term.EndDate,
                    ModifyState = DatabaseObject.ModifyStates.Unchanged
                });
            }
            return adapter;
        }

        /// <summary>
        /// Writes the listed terms and conditions of the contract by their change.
        /// </summary>
        public void SaveRelatedTermsAndConditions(ContractRelatedTermsAndConditionsPropertyAdapter adapter, int contractID)
        {
            foreach (TermAndConditionPropertyAdapter term in adapter.RelatedTermsAndConditions.Where(t => t.ModifyState != DatabaseObject.ModifyStates.Unchanged))
            {
                // An ID of 0 or below means the term was never stored, so no lookup is made.
                TermAndCondition stored = term.TermAndConditionID > 0 ? m_Session.GetObjectByKey<TermAndCondition>(term.TermAndConditionID) : null;
                if (term.ModifyState == DatabaseObject.ModifyStates.Deleted)
                {
                    // A term that is missing or belongs to another contract is ignored; otherwise
                    // its description is logged as the old value, with null as the new value.
                    if (stored != null && stored.ContractID == contractID)
                    {
                        m_Session.Delete(stored);
                        m_History.Write(contractID, "Updated", "TermAndCondition", stored.Description, null);
                    }
                    continue;
                }
                // An ID that belongs to another contract gives a new row here instead of moving
                // that row: ID 7 of contract 2, saved under contract 5, creates a new term for
                // contract 5 and leaves row 7 as it was.
                if (stored == null || stored.ContractID != contractID)
                {
                    stored = new TermAndCondition { ContractID = contractID };
                    // Only creations and deletions are logged; updating an existing term writes no
                    // history.
                    m_History.Write(contractID, "Updated", "TermAndCondition", null, term.Description);
                }
                stored.TermAndConditionTypeID = term.TermAndConditionTypeID;
                stored.Description = term.Description;
                stored.Comments = term.Comments;
                stored.DocReference = term.DocReference;
                stored.BeginDate = term.BeginDate;
                stored.EndDate = term.EndDate;
                m_Session.Save(stored);
                // Points the entry at the stored row, which for a new term is the row just
                // created.
                term.TermAndConditionID = stored.TermAndConditionID;
            }
        }
    }
}
