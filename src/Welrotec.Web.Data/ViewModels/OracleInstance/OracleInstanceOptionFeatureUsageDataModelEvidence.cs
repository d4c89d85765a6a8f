/*
 * One piece of evidence for a feature's usage: whether it is used, a key, and a message key with
 * its parameters.
 */
namespace Welrotec.Web.Data.ViewModels.OracleInstance
{
    public class OracleInstanceOptionFeatureUsageDataModelEvidence
    {
        public bool IsUsed { get; set; }

        public string Key { get; set; }

        public string MessageKey { get; set; }

        public string[] MessageParameters { get; set; }
    }
}
