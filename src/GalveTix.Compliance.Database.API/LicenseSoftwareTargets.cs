/*
 * Holds the result of a search for software targets with no logic of its own: the targets found,
 * counts by kind, a cap and a TooMany flag.
 */
using System.Collections.Generic;
namespace GalveTix.Compliance.Database.API
{
    public class LicenseSoftwareTargets
    {
        public int MaximumNumberOfItems { get; set; }

        public int NumberOfApplications { get; set; }

        public int NumberOfLicenses { get; set; }

        public int NumberOfProducts { get; set; }

        /// <summary>
        /// Nothing here initializes the sequence, so it stays null until a caller sets it.
        /// </summary>
        public IEnumerable<LicenseSoftwareTarget> SoftwareTargets { get; set; }

        public bool TooMany { get; set; }
    }
}
