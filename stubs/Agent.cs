// Part of the stand-in for SQL Server and its management objects (SMO), used because SQL Server
// can't run here. The program names the SQL Server Agent namespace but calls nothing in it.
namespace Microsoft.SqlServer.Management.Smo.Agent
{
    internal static class AgentNamespace
    {
    }
}
