namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// A user, by ID, as a property of another object refers to it; no user where the ID is not set.
    /// </summary>
    public class UserInfo
    {
        public UserInfo()
        {
        }

        public UserInfo(int userID)
        {
            UserID = userID;
        }

        public int? UserID { get; set; }

        /// <summary>
        /// The ID of the user (the ComplianceUser row).
        /// </summary>
        public int? ComplianceUserID
        {
            get { return UserID; }
        }

        public string Domain { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// The manager of the user.
        /// </summary>
        public string Manager { get; set; }
    }
}
