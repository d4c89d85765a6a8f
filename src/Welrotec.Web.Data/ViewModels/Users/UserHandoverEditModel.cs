namespace Welrotec.Web.Data.ViewModels.Users
{
    /// <summary>
    /// The handover of a user's resources and responsibilities: the keys chosen in the handover tree, and whether they are transferred to another user or released.
    /// </summary>
    public class UserHandoverEditModel
    {
        public int UserId { get; set; }

        public string UserName { get; set; }

        public bool HasResposibilities { get; set; }

        public string SelectedKeys { get; set; }

        public int? HandoverAction { get; set; }

        public int? TransferredUserId { get; set; }
    }
}
