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

        public string Domain { get; set; }

        public string UserName { get; set; }
    }
}
