// Stand-in for the message queue (Welrotec.MessageQueue) that feeds the batch process engine: the
// publisher of a queue.
namespace Welrotec.MessageQueue
{
    /// <summary>
    /// Writes messages to a queue.
    /// </summary>
    public interface IQueuePublisher<T>
    {
        void WriteMessage(T message);
    }
}
