using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace ImportCommServDB
{
    /// <summary>
    /// The import tasks and the CommNet SQL server they go to, as kept in a task file
    /// </summary>
    public class TaskList : BindingList<Task>
    {
        /// <summary>
        /// The task file's layout
        /// </summary>
        [XmlRoot("ImportTasks")]
        public class TaskFile
        {
            public TaskFile()
            {
                Tasks = new List<Task>();
            }

            [XmlAttribute]
            public string Server { get; set; }
            [XmlAttribute]
            public string Instance { get; set; }
            [XmlElement("Task")]
            public List<Task> Tasks { get; set; }
        }

        public TaskList()
        {
            ServerName = string.Empty;
            InstanceName = string.Empty;
            FileName = string.Empty;
        }

        public string ServerName { get; set; }
        public string InstanceName { get; set; }
        public string FileName { get; private set; }

        // made once: a serializer built with overrides is not cached by the framework
        private static XmlSerializer serializer_;

        private static XmlSerializer Serializer()
        {
            if (serializer_ != null) return serializer_;
            // A task's status belongs to the run, not to the file
            XmlAttributeOverrides overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(Task), "Status", new XmlAttributes { XmlIgnore = true });
            return serializer_ = new XmlSerializer(typeof(TaskFile), overrides);
        }

        public void Load(string file_name)
        {
            TaskFile file;
            using (StreamReader reader = new StreamReader(file_name))
                file = (TaskFile)Serializer().Deserialize(reader);
            Clear();
            foreach (Task task in file.Tasks) Add(task);
            ServerName = file.Server ?? string.Empty;
            InstanceName = file.Instance ?? string.Empty;
            FileName = file_name;
        }

        public void Save(string file_name)
        {
            TaskFile file = new TaskFile { Server = ServerName, Instance = InstanceName, Tasks = new List<Task>(this) };
            using (StreamWriter writer = new StreamWriter(file_name))
                Serializer().Serialize(writer, file);
            FileName = file_name;
        }
    }
}
