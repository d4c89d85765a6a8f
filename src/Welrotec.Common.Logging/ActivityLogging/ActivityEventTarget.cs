namespace Welrotec.Common.Logging.ActivityLogging
{
    /// <summary>
    /// What an activity log event is about: the kind of target and its name.
    /// </summary>
    public class ActivityEventTarget
    {
        public ActivityEventTarget(int targetTypeID, string name)
        {
            TargetTypeID = targetTypeID;
            Name = name;
        }

        public int TargetTypeID { get; private set; }

        public string Name { get; private set; }
    }
}
