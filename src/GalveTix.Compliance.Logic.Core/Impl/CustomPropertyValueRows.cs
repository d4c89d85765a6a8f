using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Logic.Core.Impl
{
    /// <summary>
    /// The stored custom property values of a row (a vendor's, a computer's, ...), as the row's save takes them from its adapter.
    /// </summary>
    internal static class CustomPropertyValueRows
    {
        /// <summary>
        /// Saves the values that the edit changed into the stored rows of the owner (its ID in the column
        /// <paramref name="ownerColumn"/>), one per property (column <paramref name="propertyColumn"/>): a row is added
        /// where there is none and deleted where the edit deleted the value.
        /// </summary>
        public static void Save<TValue>(XpoSession session, IEnumerable<TValue> values, string ownerColumn, int ownerID, string propertyColumn)
            where TValue : DatabaseObject, new()
        {
            foreach (TValue value in values.Where(v => v.ModifyState != DatabaseObject.ModifyStates.Unchanged))
            {
                object propertyID = value[propertyColumn];
                TValue stored = session.Query<TValue>().FirstOrDefault(v => Equals(v[ownerColumn], ownerID) && Equals(v[propertyColumn], propertyID));
                if (value.ModifyState == DatabaseObject.ModifyStates.Deleted)
                {
                    if (stored != null)
                    {
                        session.Delete(stored);
                    }
                    continue;
                }
                if (stored == null)
                {
                    stored = new TValue();
                    stored[ownerColumn] = ownerID;
                    stored[propertyColumn] = propertyID;
                }
                stored["PropertyValue"] = value["PropertyValue"];
                session.Save(stored);
            }
        }
    }
}
