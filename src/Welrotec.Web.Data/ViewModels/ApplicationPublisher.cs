/*
 * Carries a publisher as a key plus a name, nothing more.
 */
namespace Welrotec.Web.Data.ViewModels
{
    public class ApplicationPublisher
    {
        public int PublisherId { get; set; }

        public string PublisherName { get; set; }
    }
}
