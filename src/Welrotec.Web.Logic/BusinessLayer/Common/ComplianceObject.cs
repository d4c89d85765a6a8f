namespace Welrotec.Web.Logic.BusinessLayer.Common
{
    /// <summary>
    /// The kinds of objects of the business layer, as the value ranges of their keys name them.
    /// </summary>
    public enum ComplianceObject
    {
        Computer = 2
    }
}
