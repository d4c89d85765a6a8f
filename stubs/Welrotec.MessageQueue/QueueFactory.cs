// Stand-in for the message queue (Welrotec.MessageQueue) that feeds the batch process engine: no queue
// server is run; each queue is kept in this process, where what was written to it can be read.
using System.Collections.Generic;
using System.Linq;

namespace Welrotec.MessageQueue
{
    /// <summary>
    /// Makes the publishers of the queues.
    /// </summary>
    public sealed class QueueFactory
    {
        private static readonly QueueFactory s_Instance = new QueueFactory();

        private readonly Dictionary<string, List<object>> m_Queues = new Dictionary<string, List<object>>();

        private QueueFactory()
        {
        }

        public static QueueFactory Instance
        {
            get { return s_Instance; }
        }

        public IQueuePublisher<T> CreatePublisher<T>(string queueName)
        {
            return new Publisher<T>(this, queueName);
        }

        /// <summary>
        /// The messages written to the queue, oldest first.
        /// </summary>
        public IList<T> GetMessages<T>(string queueName)
        {
            lock (m_Queues)
            {
                List<object> queue;
                return m_Queues.TryGetValue(queueName, out queue) ? queue.OfType<T>().ToList() : new List<T>();
            }
        }

        private void Write(string queueName, object message)
        {
            lock (m_Queues)
            {
                List<object> queue;
                if (!m_Queues.TryGetValue(queueName, out queue))
                {
                    m_Queues[queueName] = queue = new List<object>();
                }
                queue.Add(message);
            }
        }

        private sealed class Publisher<T> : IQueuePublisher<T>
        {
            private readonly QueueFactory m_Factory;
            private readonly string m_QueueName;

            public Publisher(QueueFactory factory, string queueName)
            {
                m_Factory = factory;
                m_QueueName = queueName;
            }

            public void WriteMessage(T message)
            {
                m_Factory.Write(m_QueueName, message);
            }
        }
    }
}
