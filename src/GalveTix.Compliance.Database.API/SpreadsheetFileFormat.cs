namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The formats of the spreadsheets that inventory is uploaded in.
    /// </summary>
    public enum SpreadsheetFileFormat
    {
        Unknown = 0,
        XLSX = 1,
        CSV = 2,
        CSV_Unicode = 3,
        CSV_Arabic_Unicode = 4,
        CSV_Chinese_Unicode = 5,
        CSV_Japanese_Unicode = 6
    }
}
