/*
 * Holds a one-off inventory import's connection ID, name and folder, and the spreadsheet format it
 * reads.
 */
using System;
using GalveTix.Compliance.Database.API;

namespace Welrotec.Web.Data.ViewModels.DataFeeds
{
    public class InventoryOneOffImportModel
    {
        public Guid ConnectionExID { get; set; }

        public string ConnectionName { get; set; }

        public string ConnectionFolder { get; set; }

        public SpreadsheetFileFormat SpreadsheetType { get; set; }
    }
}
