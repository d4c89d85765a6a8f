using System.Collections.Generic;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// The documents attached to a user; a save of the user writes the new ones and deletes those marked deleted.
    /// </summary>
    public class UserRelatedDocumentsPropertyAdapter : PropertyAdapter
    {
        public UserRelatedDocumentsPropertyAdapter(int userID)
            : base(PropertyAdapterEnum.AdapterTypes.UserRelatedDocuments)
        {
            UserID = userID;
            RelatedDocuments = new DocumentInfoCollection();
        }

        public int UserID { get; private set; }

        public DocumentInfoCollection RelatedDocuments { get; set; }

        public override IDictionary<string, string> GetCustomProperties()
        {
            return null;
        }

        public override object GetPropertyValue(string propertyName)
        {
            return null;
        }
    }
}
