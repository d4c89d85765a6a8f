namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An enterprise group that a licence's use is restricted to.
    /// </summary>
    public class RestrictionListModel
    {
        public string GroupExID { get; set; }

        public int GroupTypeID { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }
    }
}
