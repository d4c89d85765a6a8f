// Stand-in for the product's licence (Welrotec.LicenseManagement): a term of the licence, which here is
// never present and never available.
namespace Welrotec.LicenseManagement
{
    public sealed class LicenseTerm : ILicenseTerm
    {
        internal LicenseTerm()
        {
        }

        public bool PresentInLicense
        {
            get { return false; }
        }

        public bool Available
        {
            get { return false; }
        }
    }
}
