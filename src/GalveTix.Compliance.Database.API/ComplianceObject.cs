namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The kinds of objects of the compliance database, as their custom properties and history name them.
    /// </summary>
    public enum ComplianceObject
    {
        Computer = 2,
        VirtualMachine = 3
    }
}
