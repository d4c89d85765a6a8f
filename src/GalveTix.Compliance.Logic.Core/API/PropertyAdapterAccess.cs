namespace GalveTix.Compliance.Logic.Core.API
{
    /// <summary>
    /// What the signed-in operator may do with an object.
    /// </summary>
    public enum PropertyAdapterAccess
    {
        None,

        ReadOnly,

        /// <summary>
        /// The object may be read: the same as <see cref="ReadOnly"/>.
        /// </summary>
        Read = ReadOnly,

        ReadWrite,

        /// <summary>
        /// The object may be changed: the same as <see cref="ReadWrite"/>.
        /// </summary>
        Write = ReadWrite,

        /// <summary>
        /// The object may be changed: the same as <see cref="ReadWrite"/>.
        /// </summary>
        Edit = ReadWrite,

        Manage = ReadWrite
    }
}
