namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A right: an action on a resource, such as "CMVendors_modify", which a role is granted or denied.
    /// </summary>
    public class RightInfo
    {
        public RightInfo()
        {
        }

        public RightInfo(string resourceName, string action)
        {
            ResourceName = resourceName;
            Action = action;
        }

        public string ResourceName { get; set; }

        public string Action { get; set; }

        public string RightName
        {
            get { return ResourceName + "_" + Action; }
        }

        public bool IsDenied { get; set; }
    }
}
