// Stand-in for the product's licence (Welrotec.LicenseManagement): a term of the licence that carries a value
// (such as a number of devices), which here is never present, never available and has no value.
namespace Welrotec.LicenseManagement
{
    public sealed class LicenseTerm<T> : ILicenseTerm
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

        /// <summary>
        /// The term's value: the type's default (no value) here.
        /// </summary>
        public T Value
        {
            get { return default(T); }
        }
    }
}
