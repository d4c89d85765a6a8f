namespace Welrotec.ActivityLogging
{
    /// <summary>
    /// Targets of activity log events raised from the web UI.
    /// </summary>
    public enum StrategyTargetIdUI
    {
        Purchase_Upload = 1
    }
}
