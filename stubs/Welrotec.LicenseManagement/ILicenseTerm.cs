// Stand-in for the product's licence (Welrotec.LicenseManagement): what a term of the licence tells.
namespace Welrotec.LicenseManagement
{
    /// <summary>
    /// A term of the product's licence: whether the licence names it, and whether it is available.
    /// </summary>
    public interface ILicenseTerm
    {
        bool PresentInLicense { get; }

        bool Available { get; }
    }
}
