using DevExpress.Xpo;
using GalveTix.Database.API;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A link from one search type to another that a report can follow.
    /// </summary>
    public class ComplianceSearchTypeRelation : DatabaseObject
    {
        [Key(true)]
        public int ComplianceSearchTypeRelationID { get; set; }

        public string DescriptionResourceName { get; set; }

        public int FromSearchTypeID { get; set; }

        public string DescriptionDefault { get; set; }

        public string RelationName { get; set; }

        public bool ToMany { get; set; }

        public int ToSearchTypeID { get; set; }

        /// <summary>
        /// The column of the source of the object that the relation starts from, which the related rows match.
        /// </summary>
        public string FromColumnSQL { get; set; }

        /// <summary>
        /// The column of the source of the related object that matches <see cref="FromColumnSQL"/>.
        /// </summary>
        public string ToColumnSQL { get; set; }
    }
}
