namespace GalveTix.Database.API
{
    /// <summary>
    /// The rows that a legacy call returns, held as one collection.
    /// </summary>
    public class GenericDataSource<TCollection>
    {
        public GenericDataSource(TCollection items)
        {
            Items = items;
        }

        public TCollection Items { get; private set; }
    }
}
