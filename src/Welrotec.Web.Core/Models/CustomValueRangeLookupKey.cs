namespace Welrotec.Web.Core.Models
{
    /// <summary>
    /// The key under which a value-range lookup strategy is registered with the container.
    /// </summary>
    public sealed class CustomValueRangeLookupKey
    {
        private CustomValueRangeLookupKey(UserColumn column)
        {
            Column = column;
        }

        public UserColumn Column { get; private set; }

        /// <summary>
        /// The key of the lookup that a column uses by default.
        /// </summary>
        public static CustomValueRangeLookupKey Default(UserColumn column)
        {
            return new CustomValueRangeLookupKey(column);
        }

        public override bool Equals(object obj)
        {
            var other = obj as CustomValueRangeLookupKey;
            return other != null && other.Column == Column;
        }

        public override int GetHashCode()
        {
            return Column.GetHashCode();
        }
    }
}
