// Stand-in for the product's licence (Welrotec.LicenseManagement): a term of the licence.
namespace Welrotec.LicenseManagement
{
    public interface ILicenseTerm
    {
        bool PresentInLicense { get; }

        bool Available { get; }
    }
}
