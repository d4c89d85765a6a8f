namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// A beacon action in the list of actions.
    /// </summary>
    public class ActionsListModel
    {
        public int ActionID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsBuiltin { get; set; }

        public bool Internal { get; set; }
    }
}
