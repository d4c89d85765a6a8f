using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalveTix.Compliance.Database.API;

namespace GalveTix.Compliance.Importer.Logic
{
    /// <summary>
    /// Saves a task's zipped log file to the database against the task's steps.
    /// </summary>
    public class ServerLogFileCreator
    {
        private readonly IComplianceDatabaseLayer m_DatabaseLayer;

        public ServerLogFileCreator(IComplianceDatabaseLayer databaseLayer)
        {
            m_DatabaseLayer = databaseLayer;
            steps = new List<int>();
        }

        /// <summary>
        /// The task steps (TaskStepID) that the log file is saved against.
        /// </summary>
        public List<int> steps { get; set; }

        /// <summary>
        /// Saves the file against the listed steps of the task of the session; a task or file that is not
        /// there saves nothing.
        /// </summary>
        public void SaveLogFile(Guid sessionUID, string logFilePath)
        {
            var task = m_DatabaseLayer.TaskExecutionStatus.GetBySessionUID(sessionUID);
            if (task == null || !File.Exists(logFilePath))
            {
                return;
            }
            byte[] content = File.ReadAllBytes(logFilePath);
            foreach (var step in m_DatabaseLayer.TaskExecutionStatusStep.GetAll()
                                     .Where(s => s.TaskExecutionStatusID == task.TaskExecutionStatusID && steps.Contains(s.TaskStepID)))
            {
                step.LogFile = content;
                m_DatabaseLayer.TaskExecutionStatusStep.Save(step);
            }
        }
    }
}
