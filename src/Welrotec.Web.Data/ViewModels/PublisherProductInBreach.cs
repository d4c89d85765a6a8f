namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A row of a dashboard widget's figures.
    /// </summary>
    public class PublisherProductInBreach
    {
        public int PublisherId { get; set; }

        public string PublisherName { get; set; }

        /// <summary>
        /// The publisher's licences in breach.
        /// </summary>
        public int BreachCount { get; set; }
    }
}
