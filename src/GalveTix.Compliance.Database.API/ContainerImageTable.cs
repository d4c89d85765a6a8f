/*
 * Lists the container image rows that belong to one image computer.
 */
using System.Collections.Generic;
using System.Linq;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The container images.
    /// </summary>
    public class ContainerImageTable : TableBase<ContainerImage>
    {
        public ContainerImageTable(XpoSession session)
            : base(session)
        {
        }

        public List<ContainerImage> GetAllByImageComplianceComputerID(int imageComplianceComputerID)
        {
            // ToList runs the query at once and returns a List, empty when no image matches,
            // rather than a collection from Collect.
            return Session.Query<ContainerImage>().Where(i => i.ImageComplianceComputerID == imageComplianceComputerID).ToList();
        }
    }
}
