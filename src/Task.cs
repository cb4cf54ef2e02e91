/*
 * Describes one import task: display and interface names, a description, database dump files with
 * their chosen backup sets, identifiers filled in during import, a staging folder, and the packet
 * and error-handling settings. Most string properties turn null into empty and raise
 * PropertyChanged only on a real change so bound views refresh; the remaining properties are plain
 * auto-properties without notification. The seven-argument constructor fills every shorter
 * overload's gaps and sets global defaults, including a script folder next to the running
 * executable. ApplyDefaults can later overwrite those settings from a DefaultTaskProps, and
 * GetFullStagingPath resolves, and may create, the folder used for staging.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;

namespace ImportCommServDB
{
    public class Task : INotifyPropertyChanged
    {
        /// <summary>
        /// A newly constructed task starts as waiting.
        /// </summary>
        public enum TaskStatus
        {
            waiting,
            processing,
            done,
            error
        };

        /// <summary>
        /// Every shorter overload forwards to the seven-argument constructor, filling missing
        /// strings with empty and the id with 0.
        /// </summary>
        public Task()
            :
            this(0, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        public Task(int childId)
            :
            this(childId, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        public Task(int childId, string display_name)
            :
            this(childId, display_name, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        public Task(int childId, string display_name, string interface_name)
            :
            this(childId, display_name, interface_name, string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        public Task(int childId, string display_name, string interface_name, string description)
            :
            this(childId, display_name, interface_name, description, string.Empty, string.Empty, string.Empty)
        {
        }

        public Task(int childId, string display_name, string interface_name, string description, string cv_dump_file)
            :
            this(childId, display_name, interface_name, description, cv_dump_file, string.Empty, string.Empty)
        {
        }

        public Task(int childId, string display_name, string interface_name, string description, string cv_dump_file, string srm_dump_file)
            :
            this(childId, display_name, interface_name, description, cv_dump_file, srm_dump_file, string.Empty)
        {
        }

        /// <summary>
        /// Backing fields start empty so that the first setter comparison is against an empty
        /// string, not null.
        /// </summary>
        private string commserv_display_name_ = string.Empty;
        private string commserv_interface_name_ = string.Empty;
        private string commserv_description_ = string.Empty;
        private string commserv_db_dump_ = string.Empty;
        private string commserv_backupset_name_ = string.Empty;
        private string staging_path_ = string.Empty;
        private string srm_db_dump_ = string.Empty;
        private string srm_backupset_name_ = string.Empty;

        public Task(int childId, string display_name, string interface_name, string description, string cv_dump_file, string srm_dump_file, string staging_path)
        {
            ChildId = childId;
            CommServDisplayName = display_name;
            CommServInterfaceName = interface_name;
            CommServDescription = description;
            CommServDBDump = cv_dump_file;
            SRMDBDump = srm_dump_file;
            StagingPath = staging_path;
            CommServBackupsetName = string.Empty;
            SRMBackupsetName = string.Empty;

            // Global setup
            string path = Assembly.GetExecutingAssembly().Location;
            // Strips the executable name. For example, "C:\Tools\app.exe" becomes "C:\Tools", and
            // the ScriptLocation setter then adds the trailing backslash.
            if (path.EndsWith(".exe", StringComparison.CurrentCultureIgnoreCase))
            {
                path = path.Substring(0, path.LastIndexOfAny(new char[] { '\\', '/', ':' })); // trim .exe file name
            }
            // A one-character result comes from a path like "C:app.exe", cut at the colon to "C".
            // Adding ":" gives "C:", which ScriptLocation turns into "C:\".
            if (path.Length == 1)
            {
                path += ":"; // add : to root directory (for example c:)
            }
            ScriptLocation = path;
            // 86400 seconds a day times 14 gives 1209600, fourteen days counted in seconds.
            PacketInterval = 86400 * 14;
            JobsPerPacket = GalaxyConstants.MAX_JOB_PER_PACKET_COUNT;
            DrivesPerPacket = GalaxyConstants.MAX_DRV_PER_PACKET_COUNT;
            OnErrorStop = true;
            OnErrorDeleteFiles = true;
            OnErrorDropDB = true;
            StageInSubfolder = false;
            // ScriptLocation and the packet and error settings set here are the same ones
            // ApplyDefaults later overwrites.
            Status = TaskStatus.waiting;
        }

        /// <summary>
        /// Copies the listed fields only. Status, StageInSubfolder and ProgressEventData are not
        /// copied, so the copy keeps waiting, false and null.
        /// </summary>
        public Task(Task task)
        {
            ChildId = task.ChildId;
            CommServDisplayName = task.CommServDisplayName;
            CommServInterfaceName = task.CommServInterfaceName;
            CommServDescription = task.CommServDescription;
            CommServClientId = task.CommServClientId;
            CommServClientName = task.CommServClientName;
            CommNetDisplayName = task.CommNetDisplayName;
            CommNetInterfaceName = task.CommNetInterfaceName;
            CommNetVersion = task.CommNetVersion;
            CommNetId = task.CommNetId;
            CommNetGUID = task.CommNetGUID;
            CommServRegId = task.CommServRegId;
            CommServDBDump = task.CommServDBDump;
            CommServBackupset = task.CommServBackupset;
            CommServBackupsetName = task.CommServBackupsetName;
            SRMDBDump = task.SRMDBDump;
            SRMBackupset = task.SRMBackupset;
            SRMBackupsetName = task.SRMBackupsetName;
            SRMUpdateStartTime = task.SRMUpdateStartTime;
            StagingPath = task.StagingPath;
            PacketInterval = task.PacketInterval;
            JobsPerPacket = task.JobsPerPacket;
            DrivesPerPacket = task.DrivesPerPacket;
            OnErrorStop = task.OnErrorStop;
            OnErrorDeleteFiles = task.OnErrorDeleteFiles;
            OnErrorDropDB = task.OnErrorDropDB;
            ScriptLocation = task.ScriptLocation;
        }

        public TaskStatus Status { get; set; }
        public int ChildId
        {
            get { return child_id_; }
            set
            {
                // The event is raised only when the value actually changes. During construction no
                // handler can be attached yet, so nothing fires.
                if (value != child_id_)
                {
                    child_id_ = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("ChildId"));
                    }
                }
            }
        }
        public string CommServDisplayName
        {
            get { return commserv_display_name_; }
            set
            {
                if (value == null) value = string.Empty;
                // Comparison is case-sensitive, so a change only in letter case still counts as a
                // change and raises the event.
                if (string.Compare(commserv_display_name_, value) != 0 || commserv_display_name_ == null)
                {
                    commserv_display_name_ = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CommServDisplayName"));
                    }
                }
            }
        }
        /// <summary>
        /// Doubles every single quote so the name can sit inside a quoted SQL string literal. For
        /// example, "Bob's lab" becomes "Bob''s lab". The same rule applies to the other ForSQL
        /// properties.
        /// </summary>
        public string CommServDisplayNameForSQL { get { return CommServDisplayName.Replace("'", "''"); } }
        public string CommServInterfaceName
        {
            get { return commserv_interface_name_; }
            set
            {
                if (value == null) value = string.Empty;
                if (string.Compare(commserv_interface_name_, value) != 0)
                {
                    commserv_interface_name_ = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CommServInterfaceName"));
                    }
                }
            }
        }
        public string CommServDescription
        {
            get { return commserv_description_; }
            set
            {
                if (value == null) value = string.Empty;
                if (string.Compare(commserv_description_, value) != 0)
                {
                    commserv_description_ = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CommServDescription"));
                    }
                }
            }
        }
        public string CommServDescriptionForSQL { get { return CommServDescription.Replace("'", "''"); } }
        public int CommServClientId { get; set; }
        public string CommServClientName { get; set; }
        /// <summary>
        /// CommServClientName is not assigned by the main constructor, so it must be set before
        /// this property is read; otherwise Replace is called on null.
        /// </summary>
        public string CommServClientNameForSQL { get { return CommServClientName.Replace("'", "''"); } }
        public int CommServRegId { get; set; }
        public string CommServDBDump
        {
            get { return commserv_db_dump_; }
            set
            {
                if (value == null) value = string.Empty;
                if (string.Compare(commserv_db_dump_, value) != 0)
                {
                    commserv_db_dump_ = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CommServDBDump"));
                    }
                }
            }
        }
        public int CommServBackupset { get; set; }
        public string CommServBackupsetName
        {
            get { return commserv_backupset_name_; }
            set
            {
                if (value == null) value = string.Empty;
                if (string.Compare(commserv_backupset_name_, value) != 0)
                {
                    commserv_backupset_name_ = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CommServBackupsetName"));
                    }
                }
            }
        }
        public string StagingPath
        {
            get { return staging_path_; }
            set
            {
                if (value == null) value = string.Empty;
                // The comparison ignores case, so a path that differs only in letter case is not
                // stored and raises nothing. The event is raised under the name "Staging Path",
                // and handlers matching on the property name must use that exact text.
                if (string.Compare(staging_path_, value, true) != 0)
                {
                    staging_path_ = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Staging Path"));
                    }
                }
            }
        }
        public string CommNetDisplayName { get; set; }
        public string CommNetDisplayNameForSQL { get { return CommNetDisplayName.Replace("'", "''"); } }
        public string CommNetInterfaceName { get; set; }
        public string CommNetVersion { get; set; }
        public int CommNetId { get; set; }
        public string CommNetGUID { get; set; }
        public string SRMDBDump
        {
            get { return srm_db_dump_; }
            set
            {
                // The comparison ignores case, and this setter stores the value without the
                // null-to-empty conversion the other string setters apply.
                if (string.Compare(srm_db_dump_, value, true) != 0)
                {
                    srm_db_dump_ = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("SRMDBDump"));
                    }
                }
            }
        }
        public int SRMBackupset { get; set; }
        public string SRMBackupsetName
        {
            get { return srm_backupset_name_; }
            set
            {
                // The comparison is case-sensitive, and the value is stored as given, without null
                // conversion.
                if (string.Compare(srm_backupset_name_, value) != 0)
                {
                    srm_backupset_name_ = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("SRMBackupsetName"));
                    }
                }
            }
        }
        public int SRMUpdateStartTime { get; set; }

        /// <summary>
        /// Zero or empty values mean the task has no value of its own here and should take the
        /// default.
        /// </summary>
        public bool UseDefaultFor_ChildId { get { return ChildId == 0; } }
        public bool UseDefaultFor_CommServDisplayName { get { return CommServDisplayName.Length == 0; } }
        public bool UseDefaultFor_CommServInterfaceName { get { return CommServInterfaceName.Length == 0; } }

        /// <summary>
        /// A task is ready only when the dump file, staging path and description are all non-empty.
        /// The first empty one makes the result false.
        /// </summary>
        public bool HasEnoughInfo
        {
            get
            {
                bool rv = true;
                if (rv == true && CommServDBDump.Length == 0) rv = false;
                if (rv == true && StagingPath.Length == 0) rv = false;
                if (rv == true && CommServDescription.Length == 0) rv = false;
                return rv;
            }
        }
        public string ScriptLocation
        {
            get { return script_location_; }
            set
            {
                // Always ends in a separator: "C:\Tools" becomes "C:\Tools\", a path ending in "/"
                // is kept as is, and null becomes "\".
                script_location_ = value == null ? string.Empty : value;
                if (!script_location_.EndsWith("\\") && !script_location_.EndsWith("/"))
                {
                    script_location_ += "\\";
                }
            }
        }
        public int PacketInterval { get; set; }
        public int JobsPerPacket { get; set; }
        public int DrivesPerPacket { get; set; }
        public bool OnErrorStop { get; set; }
        public bool OnErrorDeleteFiles { get; set; }
        public bool OnErrorDropDB { get; set; }
        /// <summary>
        /// Overwrites the task's script, staging, packet and error-handling settings with the
        /// shared defaults. StagingPath goes through its setter, so it raises its event if the path
        /// changes.
        /// </summary>
        public void ApplyDefaults(DefaultTaskProps props)
        {
            ScriptLocation = props.ScriptLocation;
            StagingPath = props.StagingPath;
            JobsPerPacket = props.JobsPerPacket;
            DrivesPerPacket = props.DrivesPerPacket;
            PacketInterval = props.PacketInterval;
            OnErrorDeleteFiles = props.OnErrorDeleteFiles;
            OnErrorDropDB = props.OnErrorDropDB;
            OnErrorStop = props.OnErrorStop;
        }

        public bool StageInSubfolder { get; set; }
        /// <summary>
        /// Without StageInSubfolder this returns StagingPath unchanged. With it, it finds the first
        /// stage_N folder that does not exist yet, creates it and returns its path.
        /// </summary>
        public string GetFullStagingPath()
        {
            string rv = StagingPath;
            if (StageInSubfolder)
            {
                int i = 0;
                do
                {
                    // Example: if stage_0 and stage_1 already exist under the staging path, the
                    // loop creates and returns ...\stage_2.
                    rv = string.Format("{0}\\stage_{1}", StagingPath, i);
                    DirectoryInfo info = new DirectoryInfo(rv);
                    if (!info.Exists)
                    {
                        // The folder is created on each call, so calling twice yields two
                        // different folders. The loop has no upper bound on N.
                        info.Create();
                        break;
                    }
                    ++i;
                } while (true);
            }

            return rv;
        }

        internal ProgressEvent ProgressEventData;

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised by the setters that notify, with the property name as the argument.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private string script_location_;

        private int child_id_;
    }
}
