using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The subtypes of objects whose edit pages show each UI item.
    /// </summary>
    public class UIItemTargetSubTypeTable : TableBase<UIItemTargetSubType, UIItemTargetSubTypeCollection>
    {
        public UIItemTargetSubTypeTable(XpoSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Replaces the subtypes of the UI item with the given ones.
        /// </summary>
        public void ReplaceSubsetByUIItemID(int uiItemID, UIItemTargetSubTypeCollection subTypes)
        {
            Remove(Session.Query<UIItemTargetSubType>().Where(r => r.UIItemID == uiItemID));
            foreach (UIItemTargetSubType subType in subTypes)
            {
                subType.UIItemID = uiItemID;
                Save(subType);
            }
        }
    }
}
