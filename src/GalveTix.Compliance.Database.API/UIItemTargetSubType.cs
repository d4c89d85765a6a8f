using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A subtype of objects (a licence type, an asset type, ...) whose edit page shows a UI item.
    /// </summary>
    public class UIItemTargetSubType : DatabaseObject
    {
        public UIItemTargetSubType()
        {
        }

        public UIItemTargetSubType(int uiItemID, int targetSubTypeID)
        {
            UIItemID = uiItemID;
            TargetSubTypeID = targetSubTypeID;
        }

        [Key(true)]
        public int UIItemTargetSubTypeID { get; set; }

        public int UIItemID { get; set; }

        public int TargetSubTypeID { get; set; }
    }
}
