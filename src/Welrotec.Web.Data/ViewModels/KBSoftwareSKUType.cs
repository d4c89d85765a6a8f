namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Types of software SKUs.
    /// </summary>
    public enum KBSoftwareSKUType
    {
        ClassicCAL = 1
    }
}
