namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// An enterprise group, the base of the models of each kind of group.
    /// </summary>
    public class EnterpriseGroupModel
    {
        public string Name { get; set; }
    }
}
