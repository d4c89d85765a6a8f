namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// Part of TemplateUsageRight: purchase program.
    /// </summary>
    public class TemplateUsageRight_PurchaseProgram
    {
    }
}
