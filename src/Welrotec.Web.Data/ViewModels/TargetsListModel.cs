namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A beacon target in the list of targets.
    /// </summary>
    public class TargetsListModel
    {
        public int TargetID { get; set; }

        public string TargetName { get; set; }

        public string TargetDesc { get; set; }

        public bool Internal { get; set; }

        public int RuleCount { get; set; }
    }
}
