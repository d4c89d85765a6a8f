namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A proposed update of a licence from its template: an application to cover, a licence type or a use right value.
    /// </summary>
    public class LicenseUpdatesListModel
    {
        /// <summary>
        /// The key of the update, [proposal type]_[licence ID]_[item ID], with the product ID last for a use right.
        /// </summary>
        public string ID { get; set; }

        public int SoftwareLicenseID { get; set; }

        public string LicenseName { get; set; }

        /// <summary>
        /// The kind of update: Title, LicenseType or UseRight.
        /// </summary>
        public string UpdateType { get; set; }

        /// <summary>
        /// What the update changes: the application's name, the use right's name or LicenseType.
        /// </summary>
        public string ItemName { get; set; }

        public string CurrentValue { get; set; }

        public string ProposedValue { get; set; }

        /// <summary>
        /// Whether the operator has changed the licence's use rights since they were last updated from the template.
        /// </summary>
        public bool Conflicted { get; set; }

        public bool IsIgnored { get; set; }

        /// <summary>
        /// Whether the licence already has the proposed value.
        /// </summary>
        public bool IsAccepted { get; set; }
    }
}
