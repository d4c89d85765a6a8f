namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// The handover of a user's resources and responsibilities.
    /// </summary>
    public class UserHandoverModel
    {
        /// <summary>
        /// What a handover does with the chosen resources.
        /// </summary>
        public enum Action
        {
            /// <summary>
            /// They are released: no user keeps them.
            /// </summary>
            Release = 0,

            /// <summary>
            /// They are transferred to another user.
            /// </summary>
            Transfer = 1
        }
    }
}
