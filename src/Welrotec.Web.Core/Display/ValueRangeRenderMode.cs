namespace Welrotec.Web.Core.Display
{
    /// <summary>
    /// How the value range of a field is offered.
    /// </summary>
    public enum ValueRangeRenderMode
    {
        DropDown
    }
}
