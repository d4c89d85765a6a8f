// Part of the stand-in for the message queue (Welrotec.MessageQueue): the types of control messages.
namespace Welrotec.MessageQueue.Common.System
{
    /// <summary>
    /// What a control message asks of the batch process engine.
    /// </summary>
    public enum ControlMessageType
    {
        UpdateSchedule
    }
}
