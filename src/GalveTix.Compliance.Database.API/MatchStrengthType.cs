namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// How well an application matches a licence template.
    /// </summary>
    public enum MatchStrengthType
    {
        ExactNameMatchAndSameVersionEdition = 1
    }
}
