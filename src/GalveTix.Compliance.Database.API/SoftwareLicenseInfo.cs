using System;
using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A licence related to an object, and whether a save unrelates it.
    /// </summary>
    public class SoftwareLicenseInfo : DatabaseObject
    {
        [Key()]
        public int SoftwareLicenseID { get; set; }

        public bool Remove { get; set; }
    }
}
