namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A row that is an ID with a translatable name, such as a type of licences or of assets.
    /// </summary>
    public interface INameIDInfoI18N
    {
        int ID { get; }

        string ResourceName { get; }

        string DefaultValue { get; }
    }
}
