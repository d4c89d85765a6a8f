namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The licence templates of a template application that a search finds.
    /// </summary>
    public class TemplateUsageRightList
    {
        public TemplateUsageRightList()
        {
            Items = new TemplateUsageRightCollection();
        }

        public TemplateUsageRightCollection Items { get; private set; }

        public int TotalCount
        {
            get { return Items.Count; }
        }
    }
}
