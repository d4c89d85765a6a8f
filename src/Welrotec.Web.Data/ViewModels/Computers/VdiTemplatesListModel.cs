namespace Welrotec.Web.Data.ViewModels.Computers
{
    /// <summary>
    /// A virtual desktop template that a computer accessed.
    /// </summary>
    public class VdiTemplatesListModel
    {
        public int VdiTemplateId { get; set; }

        public string VdiTemplateName { get; set; }

        public string VdiTemplateAccessMode { get; set; }
    }
}
