namespace GalveTix.Compliance.Database.API
{
    public class GroupEx
    {
        public int GroupExID { get; set; }
    }
}
