namespace Welrotec.Web.Data.ViewModels
{
    /// <summary>
    /// Where an application or evidence comes from: made here (local), the application library, or the library extended here.
    /// </summary>
    public enum CustomSource
    {
        Local = 0,
        Welrotec = 1,
        WelrotecExtended = 2,
        Extended = 2,
        csdsCustomStandard = 1,
        csdsNonCustom = 0,
        csdsCustomExtended = 2
    }
}
