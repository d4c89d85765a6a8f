using System.Collections.Generic;
using System.Linq;
using Welrotec.Web.Core.Models;

namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// Merges an edit with the changes that others saved since the edit model was loaded: a property
    /// that only the edit changed takes the edited value, one that only others changed keeps the
    /// current value, and one that both changed to different values is a conflict; one that showed no
    /// single value (in objects edited together) takes the edited value.
    /// </summary>
    public class MergeConcurrencyStrategy<TModel> : IConcurrencyStrategy<TModel>
    {
        public bool TryMerge(TModel target, TModel edited, TModel current, out List<ConcurrencyConflict> conflicts)
        {
            conflicts = new List<ConcurrencyConflict>();
            var editModel = edited as EditModelBase;
            var properties = typeof(TModel).GetProperties()
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && Conversion.IsPrimitiveType(p.PropertyType));
            foreach (var property in properties)
            {
                object editedValue = property.GetValue(edited);
                object currentValue = property.GetValue(current);
                object original;
                if (editModel == null || !editModel.TryGetOriginalValue(property.Name, out original) || Equals(editedValue, currentValue) || editModel.IsPropertyMultiValued(property.Name)
                    || property.Name == EditModelBase.c_MultiEditFlag)
                {
                    property.SetValue(target, editedValue);
                }
                else if (Equals(editedValue, original))
                {
                    property.SetValue(target, currentValue);
                }
                else if (Equals(currentValue, original))
                {
                    property.SetValue(target, editedValue);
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
