using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace GalveTix.Compliance.Database.API
{
    /// <summary>
    /// The status of a task that a beacon ran on a device, as the beacon reports it in XML: its summary,
    /// its messages and the status of each of its steps.
    /// </summary>
    [XmlRoot("TaskStatus")]
    public class TaskStatus
    {
        /// <summary>
        /// The kinds of task that beacons run on devices (the task type IDs of the task statuses).
        /// </summary>
        public enum TaskType
        {
            Hardware_Software = 3,
            Adoption = 4,
            Virtual_Infrastructure = 5,
            Oracle_Database_Discovery = 6,
            Broker_Discovery = 7,
            Oracle_VM_Inventory = 8,
            Oracle_VM_Discovery = 9,
            Remote_Inventory_Files_Cataloguing = 10,
            Remote_Inventory_ISO_Reader = 11,
            Remote_Inventory_Native_dmidecode = 12,
            Remote_Inventory_Native_MacOSXSA = 13,
            Remote_Inventory_Native_SPARCPrtconf = 14,
            Remote_Inventory_Native_SaplingExec = 15,
            Remote_Inventory_Native_SUNOSSA = 16,
            Remote_Inventory_Product_Specific_Swidtag_Tag_And_Folders = 17,
            Remote_Inventory_Product_Specific_Swidtag = 18,
            Remote_Inventory_Product_Specific_White_Box_AIX = 19,
            SAP_Inventory = 20
        }

        private static readonly XmlSerializer s_Serializer = new XmlSerializer(typeof(TaskStatus));

        public TaskStatus()
        {
            Messages = new List<string>();
            Steps = new List<TaskStatusStep>();
        }

        public string DetailedStatusString { get; set; }

        [XmlArrayItem("Message")]
        public List<string> Messages { get; set; }

        [XmlArrayItem("Step")]
        public List<TaskStatusStep> Steps { get; set; }

        /// <summary>
        /// The status that the XML holds; an empty status where there is none.
        /// </summary>
        public static TaskStatus FromXML(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return new TaskStatus();
            }
            using (var reader = new StringReader(xml))
            {
                return (TaskStatus)s_Serializer.Deserialize(reader);
            }
        }
    }
}
