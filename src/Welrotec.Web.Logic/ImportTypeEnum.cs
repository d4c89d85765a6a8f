/*
 * Holds the import kinds; LicenseKey is its only member.
 */
namespace Welrotec.Web.Logic
{
    public class ImportTypeEnum
    {
        public ImportTypeEnum() { }
        public enum ImportType
        {
            LicenseKey
        }
    }
}
