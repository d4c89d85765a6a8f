using GalveTix.Compliance.Database.API;
using Welrotec.Web.Core.Models;
using Welrotec.Web.Data.ViewModels;
using Welrotec.Web.Logic.Example;
using Welrotec.Web.Logic.Persistence;
using Welrotec.Web.Logic.Services;

namespace Welrotec.Web.Logic.Tests
{
    /// <summary>
    /// Makes the licences and purchases of the tests through the program's own jobs.
    /// </summary>
    internal static class PurchaseTestData
    {
        /// <summary>
        /// A new installation licence, saved through the licence edit strategy.
        /// </summary>
        public static int NewLicense(string name)
        {
            LicenseEditModel model = WebHost.Resolve<ILogic>().Licenses.GetEmptyLicenseForEdit(1);
            model.Name = name;
            model.LicenseTypeID = 1;
            WebHost.Resolve<LicenseEditPersistenceStrategy>().Save(model);
            // The id is read after Save, so it is the one the save gives the new licence.
            return model.SoftwareLicenseID;
        }

        /// <summary>
        /// A new purchase (a software line) of the purchase order of the number, saved through the purchase edit strategy.
        /// </summary>
        public static PurchaseEditModel NewPurchase(string purchaseOrderNumber, string description, int quantity)
        {
            // Every purchase made here is a software line in status 1, "Ordered". Calls with the
            // same order number put their lines on the same purchase order.
            PurchaseEditModel model = WebHost.Resolve<ILogic>().Purchases.GetEmptyPurchaseForEdit();
            model.PurchaseOrder.PurchaseOrderNumber = purchaseOrderNumber;
            model.Description = description;
            model.PurchaseQuantity = quantity;
            model.Type = new StringWithKey<int>(PurchaseOrderDetailType.Software, "Software");
            model.ItemStatus = new StringWithKey<int>(1, "Ordered");
            WebHost.Resolve<PurchaseEditPersistenceStrategy>().Save(model);
            // The whole model is returned so callers can read the PurchaseOrderDetailID the save
            // filled in.
            return model;
        }
    }
}
