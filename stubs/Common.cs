// Part of the stand-in for SQL Server / SMO, used because SQL Server can't run here.
using System;
using System.Data.SqlClient;
using System.IO;
using System.Reflection;

namespace Microsoft.SqlServer.Management.Common
{
    /// <summary>
    /// Connect only checks that the server's folder exists under SQLSERVER_STANDIN_ROOT and throws
    /// an InvalidOperationException when it does not, unlike SMO, which opens a connection to the
    /// SQL Server instance.
    /// </summary>
    public delegate void ServerMessageEventHandler(object sender, ServerMessageEventArgs e);

    public class ServerMessageEventArgs : EventArgs
    {
        public ServerMessageEventArgs(SqlError error)
        {
            Error = error;
        }

        public SqlError Error { get; }
    }

    public class ServerConnection
    {
        private readonly string serverName;

        internal ServerConnection(string serverName)
        {
            this.serverName = serverName;
        }

        public void Connect()
        {
            if (!Directory.Exists(Folder))
                throw new InvalidOperationException("Failed to connect to server " + serverName + ".",
                    new Exception("A network-related or instance-specific error occurred while establishing a connection to SQL Server. The server was not found or was not accessible."));
        }

        // The server's folder under SQLSERVER_STANDIN_ROOT.
        internal string Folder
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_ROOT");
                if (string.IsNullOrEmpty(root))
                    throw new InvalidOperationException("The environment variable SQLSERVER_STANDIN_ROOT is not set.");
                return Path.Combine(root, serverName.Replace('\\', Path.DirectorySeparatorChar));
            }
        }
    }

    // Builds SqlError objects through SqlError's non-public constructor.
    internal static class SqlErrors
    {
        public static SqlError Create(int number, string message, string server)
        {
            ConstructorInfo best = null;
            foreach (ConstructorInfo c in typeof(SqlError).GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (best == null || c.GetParameters().Length > best.GetParameters().Length)
                    best = c;

            ParameterInfo[] ps = best.GetParameters();
            object[] args = new object[ps.Length];
            string[] strings = { server, message, "" };
            int nextString = 0;
            for (int i = 0; i < ps.Length; i++)
            {
                Type t = ps[i].ParameterType;
                string n = (ps[i].Name ?? "").ToLowerInvariant();
                if (t == typeof(string))
                {
                    if (n.Contains("server")) args[i] = server;
                    else if (n.Contains("message")) args[i] = message;
                    else if (n.Contains("proc")) args[i] = "";
                    else args[i] = nextString < strings.Length ? strings[nextString] : "";
                    nextString++;
                }
                else if (t == typeof(int))
                    args[i] = n.Contains("line") ? 0 : number;
                else if (t == typeof(byte))
                    args[i] = (byte)(n.Contains("class") ? 10 : 0);
                else if (t.IsValueType)
                    args[i] = Activator.CreateInstance(t);
                else
                    args[i] = null;
            }
            return (SqlError)best.Invoke(args);
        }
    }
}
