namespace Welrotec.Web.Core.Persistence
{
    /// <summary>
    /// Loads, saves and deletes the edit models of one kind of object.
    /// </summary>
    public interface IPersistenceStrategy<TModel>
    {
        /// <summary>
        /// A model for a new object, of the type given where the object has types.
        /// </summary>
        TModel LoadEmpty(int? type = null);

        TModel Load(int key);

        /// <summary>
        /// Creates the object where the model's key is not set, else updates it.
        /// </summary>
        void Save(TModel model);

        void Delete(int key);
    }
}
