namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// Whether an application is a bundle, or part of one.
    /// </summary>
    public enum BundleType
    {
        NoBundle,

        Primary,

        Secondary
    }
}
