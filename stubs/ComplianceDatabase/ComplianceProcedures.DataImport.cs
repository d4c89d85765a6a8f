// Stand-in for the product's SQL Server compliance database (part of the database stand-in in
// stubs/ComplianceDatabase): the stored procedures of the data imports, each computing its answer from the
// stored rows and its arguments.
using System;
using System.Linq;
using System.Xml.Linq;
using GalveTix.Compliance.Database.API;
using GalveTix.Database.Xpo;

namespace GalveTix.Compliance.Database.Impl.API
{
    public partial class ComplianceProcedures
    {
        /// <summary>
        /// dbo.PurchaseOrderProcessBaseline: one purchase order for the statement, dated at its baseline date;
        /// for each licence row, a baseline software purchase of its effective quantity, a software maintenance
        /// purchase of its active Software Assurance quantity and a software upgrade purchase of its upgrade
        /// quantity, each where the quantity is above zero.
        /// </summary>
        public int PurchaseOrderProcessBaseline(string source, DateTime baselineDate, string recordSet, int operatorID)
        {
            XpoSession session = m_Layer.GetXpoSession();
            var creator = session.Query<ComplianceOperator>().FirstOrDefault(o => o.ComplianceOperatorID == operatorID);
            string creationUser = creator == null ? null : creator.OperatorLogin;
            var purchaseOrder = new PurchaseOrder
            {
                PurchaseOrderNo = String.Format("{0} {1:yyyy-MM-dd}", source, baselineDate),
                ShortDescription = String.Format("{0} baseline of {1:yyyy-MM-dd}", source, baselineDate),
                PurchaseOrderDate = baselineDate,
                CreationUser = creationUser,
                CreationDate = DateTime.UtcNow
            };
            session.Save(purchaseOrder);

            int sequenceNumber = 0;
            foreach (XElement license in XDocument.Parse(recordSet).Root.Elements("Licenses").Elements("LicenseSummary"))
            {
                string description = String.Join(" ", new[] { "LicenseProductFamily", "LicenseVersion" }
                                                      .Select(n => (string)license.Element(n))
                                                      .Where(v => !String.IsNullOrWhiteSpace(v)));
                var quantities = new[]
                {
                    Tuple.Create(PurchaseOrderDetailType.BaselineSoftware, (int?)license.Element("LicenseEffectiveQuantity") ?? 0),
                    Tuple.Create(PurchaseOrderDetailType.SoftwareMaintenance, (int?)license.Element("ActiveSAQuantity") ?? 0),
                    Tuple.Create(PurchaseOrderDetailType.SoftwareUpdate, (int?)license.Element("UpgradeLicenseQuantity") ?? 0)
                };
                foreach (var quantity in quantities.Where(q => q.Item2 > 0))
                {
                    session.Save(new PurchaseOrderDetail
                    {
                        PurchaseOrderID = purchaseOrder.PurchaseOrderID,
                        SequenceNumber = ++sequenceNumber,
                        PurchaseOrderDetailTypeID = quantity.Item1,
                        PurchaseOrderDetailStatusID = 1,
                        ItemDescription = description,
                        Quantity = quantity.Item2,
                        MaintenanceOrServiceAgreement = quantity.Item1 == PurchaseOrderDetailType.SoftwareMaintenance,
                        EffectiveDateNullable = baselineDate,
                        CreationUser = creationUser,
                        CreationDate = DateTime.UtcNow
                    });
                }
            }
            return purchaseOrder.PurchaseOrderID;
        }
    }
}
