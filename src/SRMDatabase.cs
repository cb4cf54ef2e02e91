/*
 * Reads the source database's release id once, during construction, as the highest id in
 * simAllGalaxyRel. That id picks the build string, or an exception for unlisted ids. Collection
 * repeatedly runs SRMCommNetXMLDocument from the task's SRM update start time up to the current
 * Unix time. Each result is written to a numbered file, with optional per-file stats logged to a
 * table. Both script lists are empty.
 */
namespace ImportCommServDB
{
  using System;
  using System.Data;
  using Microsoft.SqlServer.Management.Smo;

  public class SRMDatabase : SourceDataBase
  {
    private int    releaseId_ = 0;

    private readonly string[] schema_scripts_ = new string[] {};
    private readonly string[] stored_proc_scripts_ = new string[] {};

    public SRMDatabase(Database db) : base(db)
    {
      read_srm_info();
    }

    // +---------------+----+
    // |      Version  | ID |
    // +---------------+----+
    // | v.3.0.0       | 12 |
    // | v.3.8.0       | 13 |
    // | v.4.0.0 30343 | 14 |
    // | v.5.0.0 47245 | 15 |
    // +---------------+----+
    public override string ReleaseBuild
    {
      get
      {
        switch (this.ReleaseId)
        {

          case 12:
            return "0(BUILD76)";
          case 13:
            return "0(BUILD68)";
          case 14:
            return "0(BUILD72)";
          default:
            // Any id other than 12, 13 or 14 throws, including 15 from the table above.
            throw new   SimpanaReleaseNotSupportedException(this.ReleaseId);
        }
      }
    }

    // +---------------+----+
    // |      Version  | ID |
    // +---------------+----+
    // | v.3.0.0       | 12 |
    // | v.3.8.0       | 13 |
    // | v.4.0.0 30343 | 14 |
    // | v.5.0.0 47245 | 15 |
    // +---------------+----+
    public override int ReleaseId
    {
      get 
      { 
        return releaseId_;
      }
    }

    public override String[] GetSchemaScripts(ScriptsType script_type)
    {
      switch (script_type)
      {
        case ScriptsType.Schema:
            return schema_scripts_;
        case ScriptsType.StoredProc:
        default:
            // Any value other than Schema, including an unlisted one, gets the stored procedure
            // list.
            return stored_proc_scripts_;
      }
    }

    public override collect_data_stored_proc[] GetCollectionProcs()
    {
      return new collect_data_stored_proc[] { executesp_GetSRMUpdate };
    }

    protected void read_srm_info()
    {
      using (DataSet ds = ExecuteWithResults("SELECT MAX(id) FROM simAllGalaxyRel"))
      {
        // If the table is empty, MAX returns NULL, and this cast throws.
        this.releaseId_ = (int) ds.Tables[0].Rows[0][0];
      }
    }

    private void executesp_GetSRMUpdate(ref Task task, DataTable dt)
    {
      const String task_name = "srmupdate_{0}";
      int endtime = Win32.GetUnixTime();
      int starttime = task.SRMUpdateStartTime;
      int i = 0;
      // The do-while makes at least one call, even when the start time is already past the end
      // time.
      do
      {
        string cmd = "EXEC SRMCommNetXMLDocument @p0, @p1, @p2, @p3, @p4";

        ResultFiles.FileStats stats = null;
        DateTime StartTime = DateTime.Now;
        // Each call passes the advancing start but the same fixed end time.
        using (var ds = ExecuteWithResults(cmd, task.ChildId, task.CommServDisplayName, task.CommServInterfaceName, starttime, endtime))
        {
          stats = ResultFiles.xml_data_to_file(ref task, String.Format(task_name, i), ds);
        }
        if (dt != null)
        {
          // Only hours, minutes and seconds are shown, so any whole days are dropped.
          TimeSpan ts = DateTime.Now - StartTime;
          dt.Rows.Add(new Object[]
            {
              "SRM Data Update"
              , stats.FileName
              , stats.FileSize
              , stats.FreeSpace
              , String.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds)
            });
        }
        i += 1;
        // For example, with start 1000, interval 3600 and end 5000, calls happen at 1000 and 4600
        // (files srmupdate_0 and srmupdate_1), and then 8200 ends the loop.
        starttime += task.PacketInterval;
      }
      while (starttime <= endtime);
    }
  }
}
