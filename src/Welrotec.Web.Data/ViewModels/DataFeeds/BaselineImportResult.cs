/*
 * Reports a baseline import as three success flags, for parsing, creating purchases and processing
 * purchases, plus a result message.
 */
namespace Welrotec.Web.Data.ViewModels.DataFeeds
{
    public class BaselineImportResult
    {
        public bool BaselineDataParsedSuccessfully { get; set; }

        public bool BaselinePurchasesCreatedSuccessfully { get; set; }

        public bool BaselinePurchasesProcessedSuccessfully { get; set; }

        public string BaselineResultMessage { get; set; }
    }
}
