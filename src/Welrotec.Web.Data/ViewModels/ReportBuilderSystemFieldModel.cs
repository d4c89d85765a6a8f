/*
 * Receives all its values at once through its constructor, which copies each of the nine arguments
 * into its matching property; the setters stay public, so any value can still be changed
 * afterwards.
 */
namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A column that a report object offers, and where a link in it leads.
    /// </summary>
    public class ReportBuilderSystemFieldModel
    {
        /// <summary>
        /// No parameterless constructor is declared, so every caller must pass all nine values,
        /// including the four link values.
        /// </summary>
        public ReportBuilderSystemFieldModel(int id, string name, string displayName, bool isDefault, bool isSearchable, string linkAction, string linkController, bool linkIndicateOrigin, string linkFragmentField)
        {
            Id = id;
            Name = name;
            DisplayName = displayName;
            IsDefault = isDefault;
            IsSearchable = isSearchable;
            LinkAction = linkAction;
            LinkController = linkController;
            LinkIndicateOrigin = linkIndicateOrigin;
            LinkFragmentField = linkFragmentField;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public bool IsDefault { get; set; }

        public bool IsSearchable { get; set; }

        /// <summary>
        /// LinkAction and LinkController have no defaults here; each holds exactly what the caller
        /// passed, including null.
        /// </summary>
        public string LinkAction { get; set; }

        public string LinkController { get; set; }

        public bool LinkIndicateOrigin { get; set; }

        public string LinkFragmentField { get; set; }
    }
}
