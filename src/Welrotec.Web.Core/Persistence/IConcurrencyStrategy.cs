using System.Collections.Generic;

namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// Decides how an edit is saved over the model as it is stored now.
    /// </summary>
    public interface IConcurrencyStrategy<TModel>
    {
        /// <summary>
        /// Merges the edited model with the current one into the target.
        /// </summary>
        /// <returns>False, with the conflicts, where the two can't be merged.</returns>
        bool TryMerge(TModel target, TModel edited, TModel current, out List<ConcurrencyConflict> conflicts);
    }
}
