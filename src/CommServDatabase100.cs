using Microsoft.SqlServer.Management.Smo;

namespace ImportCommServDB
{
    /// <summary>
    /// Represents a v10 CommServ database; CommNet reads from it the files that a v9 database gives
    /// </summary>
    public class CommServDatabase100 : CommServDatabase90
    {
        public CommServDatabase100(Database db)
            : base(db)
        {
        }

        public override int ReleaseId
        {
            get { return (int)GalaxyConstants.Releases.SIM_ID_GX_REL100; }
        }
    }
}
