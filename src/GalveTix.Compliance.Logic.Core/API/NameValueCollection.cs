using System.Collections.ObjectModel;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The named values of an imported record, by name; the indexer throws where no value has the name.
    /// </summary>
    public class NameValueCollection : KeyedCollection<string, NameValue>
    {
        protected override string GetKeyForItem(NameValue item)
        {
            return item.Name;
        }
    }
}
