// Part of the stand-in for SQL Server / SMO, used because SQL Server can't run here.
using System.IO;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Server
    {
        public Server(string name)
        {
            Name = name;
            ConnectionContext = new ServerConnection(name);
            databases = new DatabaseCollection(this);
        }

        public string Name { get; }

        public ServerConnection ConnectionContext { get; }

        public DatabaseCollection Databases
        {
            get
            {
                ConnectionContext.Connect();
                return databases;
            }
        }

        private readonly DatabaseCollection databases;

        public override string ToString()
        {
            return "[" + Name + "]";
        }

        internal string Folder
        {
            get { return ConnectionContext.Folder; }
        }

        // The data file of database NAME: the path in NAME.location if present, else NAME.xml.
        internal string DataFileOf(string database)
        {
            string location = LocationFileOf(database);
            if (File.Exists(location))
                return File.ReadAllText(location).Trim();
            return Path.Combine(Folder, database + ".xml");
        }

        internal string LocationFileOf(string database)
        {
            return Path.Combine(Folder, database + ".location");
        }
    }

    public class DatabaseCollection
    {
        private readonly Server server;

        internal DatabaseCollection(Server server)
        {
            this.server = server;
        }

        public Database this[string name]
        {
            get
            {
                // Each lookup goes to the files on disk and builds a new Database, because this
                // collection holds no list of its own, unlike SMO's, which is filled from the
                // server.
                string dataFile = server.DataFileOf(name);
                return File.Exists(dataFile) ? new Database(server, name, dataFile) : null;
            }
        }
    }
}
