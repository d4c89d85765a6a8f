/*
 * Reads time zones through TableBase and adds a lookup of one time zone by its primary key.
 */
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The time zones.
    /// </summary>
    public class TimezoneTypeTable : TableBase<TimezoneType, TimezoneTypeCollection>
    {
        public TimezoneTypeTable(XpoSession session)
            : base(session)
        {
        }

        public TimezoneType GetByID(int timezoneTypeID)
        {
            // Looks the row up by its primary key, TimezoneTypeID, not by the TimezoneID string.
            return Session.GetObjectByKey<TimezoneType>(timezoneTypeID);
        }
    }
}
