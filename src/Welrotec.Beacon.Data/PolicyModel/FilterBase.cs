namespace Welrotec.Beacon.Data.PolicyModel
{
    /// <summary>
    /// A filter of a target: the devices it takes in or leaves out.
    /// </summary>
    public abstract class FilterBase
    {
        public bool Include { get; set; }

        /// <summary>
        /// Whether the filter stands for a mapped device, site or subnet rather than a value.
        /// </summary>
        public bool IsLinked { get; set; }
    }
}
