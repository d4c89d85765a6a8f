// Part of the stand-in for the message queue (Welrotec.MessageQueue): a message to the batch process
// engine's control queue.
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace Welrotec.MessageQueue.Common.System
{
    /// <summary>
    /// A message that controls the batch process engine.
    /// </summary>
    [DataContract]
    public class ControlMessage
    {
        [DataMember]
        public global::System.Guid MessageID { get; set; }

        [DataMember]
        public ControlMessageType MessageType { get; set; }

        [DataMember]
        public string OperatorLogin { get; set; }

        /// <summary>
        /// The schedule that the message is about.
        /// </summary>
        [DataMember]
        public global::System.Guid ScheduleGuid { get; set; }

        /// <summary>
        /// A message asking the engine to reload the schedule.
        /// </summary>
        public static ControlMessage CreateScheduleUpdateMessage(string operatorLogin, global::System.Guid scheduleGuid)
        {
            return new ControlMessage
            {
                MessageID = global::System.Guid.NewGuid(),
                MessageType = ControlMessageType.UpdateSchedule,
                OperatorLogin = operatorLogin,
                ScheduleGuid = scheduleGuid
            };
        }

        public string ToJSON()
        {
            using (var stream = new MemoryStream())
            {
                new DataContractJsonSerializer(typeof(ControlMessage)).WriteObject(stream, this);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
