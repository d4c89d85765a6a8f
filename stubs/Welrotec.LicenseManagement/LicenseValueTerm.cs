// Stand-in for the product's licence (Welrotec.LicenseManagement): a term of the licence that carries a
// value (a limit, a level), which here is never present, never available, and has no value.
namespace Welrotec.LicenseManagement
{
    /// <summary>
    /// A term of the licence with a value; absent here, so its value is the type's default.
    /// </summary>
    public sealed class LicenseValueTerm<T> : ILicenseTerm
    {
        internal LicenseValueTerm()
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
        /// The value that the licence gives the term: none here.
        /// </summary>
        public T Value
        {
            get { return default(T); }
        }
    }
}
