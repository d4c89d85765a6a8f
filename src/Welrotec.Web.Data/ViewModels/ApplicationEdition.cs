namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An edition of a product, as the edition drop-downs offer it.
    /// </summary>
    public class ApplicationEdition
    {
        public int ApplicationId { get; set; }

        public int EditionId { get; set; }

        public string EditionName { get; set; }

        public double EditionWeight { get; set; }

        public int PublisherId { get; set; }

        public bool IsLocal { get; set; }
    }
}
