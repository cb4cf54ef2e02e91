using Microsoft.SqlServer.Management.Smo;

namespace ImportCommServDB
{
    /// <summary>
    /// Represents a v7 CommServ database; CommNet reads from it the files that a v8 database gives
    /// </summary>
    public class CommServDatabase70 : CommServDatabase80
    {
        public CommServDatabase70(Database db)
            : base(db)
        {
        }

        public override int ReleaseId
        {
            get { return (int)GalaxyConstants.Releases.SIM_ID_GX_REL70; }
        }
    }
}
