/*
 * Holds the default values for a new import task and keeps them as one semicolon-separated line in
 * a defaults file in the folder HomeFolder returns. The same source also defines three exception
 * types for connection, database and release errors. The default constructor first sets built-in
 * values, which may create the staging folder, and then overlays them from the file. The copy
 * constructor, Apply and IsEqual let a caller edit a copy and compare it with the original. Save
 * writes the eight fields in the same order that Load reads them back.
 */
using System;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

namespace ImportCommServDB
{
    public class DefaultTaskProps
    {
        /// <summary>
        /// ResetValues runs before Load so every property has a value even when the file is
        /// missing; Load also falls back to ResetValues itself on any read or parse error.
        /// </summary>
        public DefaultTaskProps()
        {
            ResetValues();
            Load();
        }

        /// <summary>
        /// Copies all eight settings from src without reading the defaults file or touching the
        /// staging folder.
        /// </summary>
        public DefaultTaskProps(DefaultTaskProps src)
        {
            Apply(src);
        }

        DefaultTaskProps Clone()
        {
            return new DefaultTaskProps(this);
        }

        /// <summary>
        /// Both paths are compared ignoring case, and all other settings must match exactly.
        /// Because the ScriptLocation setter appends a backslash, C:\Scripts and c:\scripts\
        /// compare equal once both have been assigned.
        /// </summary>
        public bool IsEqual(DefaultTaskProps src)
        {
            return string.Compare(ScriptLocation, src.ScriptLocation, true) == 0 &&
                string.Compare(StagingPath, src.StagingPath, true) == 0 &&
                JobsPerPacket == src.JobsPerPacket &&
                DrivesPerPacket == src.DrivesPerPacket &&
                PacketInterval == src.PacketInterval &&
                OnErrorStop == src.OnErrorStop &&
                OnErrorDropDB == src.OnErrorDropDB &&
                OnErrorDeleteFiles == src.OnErrorDeleteFiles;
        }

        public void Apply(DefaultTaskProps src)
        {
            ScriptLocation = src.ScriptLocation;
            StagingPath = src.StagingPath;
            JobsPerPacket = src.JobsPerPacket;
            DrivesPerPacket = src.DrivesPerPacket;
            PacketInterval = src.PacketInterval;
            OnErrorStop = src.OnErrorStop;
            OnErrorDropDB = src.OnErrorDropDB;
            OnErrorDeleteFiles = src.OnErrorDeleteFiles;
        }

        #region setting user defaults

        string script_location_;
        /// <summary>
        /// A null value is stored as empty, and a backslash is appended unless the value already
        /// ends in \ or /. For example, D:\Scripts becomes D:\Scripts\, and an empty value becomes
        /// a lone \.
        /// </summary>
        public string ScriptLocation { get { return script_location_; } set { script_location_ = value == null ? string.Empty : value; if (!script_location_.EndsWith("\\") && !script_location_.EndsWith("/")) script_location_ += "\\"; } }
        public string StagingPath { get; set; }
        public int JobsPerPacket { get; set; }
        public int DrivesPerPacket { get; set; }
        public int PacketInterval { get; set; }
        public bool OnErrorStop { get; set; }
        public bool OnErrorDeleteFiles { get; set; }
        public bool OnErrorDropDB { get; set; }

        public void Load()
        {
            // The file name is appended straight to HomeFolder(), whose result always ends in a
            // backslash.
            string DefaultsFile = string.Format(@"{0}{1}", HomeFolder(), "ImportCommServDBGui.defaults");

            try
            {
                using (System.IO.StreamReader theReader = new System.IO.StreamReader(DefaultsFile))
                {

                    string line = string.Empty;
                    while (( line = theReader.ReadLine()) != null)
                    {
                        // Fields are taken by position 0 to 7, so none of them may contain ';'. A
                        // later line overwrites what an earlier line set, and a line with too few
                        // fields throws, which sends control to the reset below.
                        string[] values = line.Split(';');
                        ScriptLocation = values[0];
                        StagingPath = values[1];
                        JobsPerPacket = int.Parse( values[2].Trim());
                        DrivesPerPacket = int.Parse(values[3].Trim());
                        PacketInterval = int.Parse(values[4].Trim());
                        // bool.Parse accepts the True and False text that Save writes through
                        // AppendFormat.
                        OnErrorStop =  bool.Parse(values[5].Trim());
                        OnErrorDropDB = bool.Parse(values[6].Trim());
                        OnErrorDeleteFiles = bool.Parse(values[7].Trim());
                    }

                    theReader.Close();
                }
            }
            catch
            {
                // Any failure, even after some fields were already read, discards them all and
                // restores the built-in values.
                ResetValues();
            }
        }

        /// <summary>
        /// Writes one line that replaces the whole file; a failure is not thrown but shown in an
        /// error box owned by owner.
        /// </summary>
        public void Save(Form owner)
        {
            string DefaultsFile = string.Format(@"{0}{1}", HomeFolder(),  "ImportCommServDBGui.defaults");

            try
            {
                //File !! Overwrite
                using (System.IO.StreamWriter theWriter = new System.IO.StreamWriter(DefaultsFile))
                {
                    StringBuilder LineInFile = new StringBuilder(1024);
                    LineInFile.AppendFormat("{0};{1};{2};{3};{4};{5};{6};{7}", ScriptLocation, StagingPath, JobsPerPacket, DrivesPerPacket, PacketInterval, 
                        OnErrorStop, OnErrorDropDB, OnErrorDeleteFiles);
                    theWriter.WriteLine(LineInFile.ToString());
                    theWriter.Close();
                }
            }
            catch (Exception FSExcep)
            {
                MessageBox.Show(owner, string.Format("Unable to save defaults.\nFile name :\t{0}\nError message :\t{1}", 
                    DefaultsFile, FSExcep.Message), "File write error",
                      MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Takes the folder of the running assembly when its path ends in .exe, cutting at the last
        /// \, / or :, and always returns the result with a trailing backslash. C:\Tools\App.exe
        /// gives C:\Tools\, C:\App.exe gives C:\, and C:App.exe cuts to C, which the length check
        /// turns into C: and then C:\.
        /// </summary>
        public string HomeFolder()
        {
            string RetValue = Assembly.GetExecutingAssembly().Location;
            if (RetValue.EndsWith(".exe", StringComparison.CurrentCultureIgnoreCase))
                RetValue = RetValue.Substring(0, RetValue.LastIndexOfAny(new char[] { '\\', '/', ':' }));
            if (RetValue.Length == 1)
                RetValue += ":";
            if (!RetValue.EndsWith(@"\"))
                RetValue += @"\";
            return RetValue;
        }

        /// <summary>
        /// Restores the built-in defaults under the home folder and creates the staging folder if
        /// it is absent, without saving anything. If the folder cannot be created,
        /// Program.ShowSettingsDialog is set and a warning is shown instead of throwing.
        /// </summary>
        public void ResetValues()
        {
            ScriptLocation = HomeFolder() + "ImportScripts";
            StagingPath = HomeFolder() + "stage";
            try
            {//ensure default staging folder can be created, show set defaults dialog otherwise
                DirectoryInfo directory = new DirectoryInfo(StagingPath);
                if ( !directory.Exists)
                {
                    directory.Create();
                    //but do not save the settings, only reset values
                }
            }
            catch ( Exception ex)
            {
                Program.ShowSettingsDialog = true;
                MessageBox.Show(string.Format("Unable to create default staging directory.\n\nError : {0}\n\nPlease visit 'Default Task Values' dialog and set staging folder.", ex.Message),
                    "Staging folder",  MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            JobsPerPacket = GalaxyConstants.MAX_JOB_PER_PACKET_COUNT;
            DrivesPerPacket = GalaxyConstants.MAX_DRV_PER_PACKET_COUNT;
            PacketInterval = 14 * 24 * 60 * 60;  //two weeks in seconds
            OnErrorStop = true;
            OnErrorDeleteFiles = false;
            OnErrorDropDB = false;
        }

        #endregion
    }

    public class ConnectionNotEstablishedException : System.Exception
    {
        public ConnectionNotEstablishedException(string server_name, string instance_name)
            : base(string.Format("Connection to {0}\\{1} is not estableshed.", server_name, instance_name))
        {
        }
    }

    public class DatabaseNotFoundException : System.Exception
    {
        public DatabaseNotFoundException(string db_name, string server_name, string instance_name)
            : base(string.Format("Database {0} not found on {1}\\{2} is not estableshed.", db_name, server_name, instance_name))
        {
        }
    }

    public class SimpanaReleaseNotSupportedException : System.Exception
    {
        public SimpanaReleaseNotSupportedException(int release)
            : base(string.Format("CommServ DB relase {0} is not supported.", release))
        {
        }
    }
}
