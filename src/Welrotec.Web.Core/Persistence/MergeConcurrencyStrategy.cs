using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// Merges an edit with the changes that others saved since the edit model was loaded: a property
    /// that only the edit changed takes the edited value, one that only others changed keeps the
    /// current value, and one that both changed to different values is a conflict; one that showed no
    /// single value (in objects edited together) takes the edited value. A drop-down is compared by its key.
    /// An edit model that was not loaded changes only the values that it gives.
    /// </summary>
    public class MergeConcurrencyStrategy<TModel> : IConcurrencyStrategy<TModel>
    {
        public bool TryMerge(TModel target, TModel edited, TModel current, out List<ConcurrencyConflict> conflicts)
        {
            conflicts = new List<ConcurrencyConflict>();
            var editModel = edited as EditModelBase;
            var properties = typeof(TModel).GetProperties().Where(p => p.CanWrite && EditModelBase.IsTracked(p));
            foreach (var property in properties)
            {
                object editedValue = EditModelBase.TrackedValue(property.GetValue(edited));
                object currentValue = EditModelBase.TrackedValue(property.GetValue(current));
                object original = null;
                bool loaded = editModel != null && editModel.TryGetOriginalValue(property.Name, out original);
                if (editModel != null && !loaded && editedValue == null)
                {
                    property.SetValue(target, property.GetValue(current));
                }
                else if (!loaded || Equals(editedValue, currentValue) || editModel.IsPropertyMultiValued(property.Name)
                    || property.Name == EditModelBase.c_MultiEditFlag)
                {
                    property.SetValue(target, property.GetValue(edited));
                }
                else if (Equals(editedValue, original))
                {
                    property.SetValue(target, property.GetValue(current));
                }
                else if (Equals(currentValue, original))
                {
                    property.SetValue(target, property.GetValue(edited));
                }
                else
                {
                    conflicts.Add(new ConcurrencyConflict { PropertyName = property.Name, EditedValue = editedValue, CurrentValue = currentValue });
                }
            }
            return conflicts.Count == 0;
        }
    }
}
