/*
 * Holds the import steps that hand the staged database's data to CommNetDatabase, one static
 * method per kind of data, each with the same parameter list as the DataCollector steps. Each step
 * casts the CommServDatabase to dynamic. The CommNetDatabase overload is therefore chosen at run
 * time by the object's actual class, such as CommServDatabase70 or CommServDatabase100, and not by
 * the declared base type.
 */
using ImportCommServDB;

namespace DatabaseAction
{
    /// <summary>
    /// The steps of an import that hand the collected files to CommNet, each through the
    /// CommNetDatabase method made for the CommServ database's own release
    /// </summary>
    internal static class DataRegistrator
    {
        public static void RegisterCommCell(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            // Run-time binding picks the most specific overload for the real class and falls back
            // to one declared for a base class, so a CommServDatabase100 can reach an overload for
            // CommServDatabase90; if none applies, the binder throws and the step does not run.
            commnet.RegisterCommCell(ref task, (dynamic)commserv);
        }

        public static void TransferConfig(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            commnet.TransferConfig(ref task, (dynamic)commserv);
        }

        public static void TransferJobHistory(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            commnet.TransferJobHistory(ref task, (dynamic)commserv);
        }

        public static void TransferMMHistory(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            commnet.TransferMMHistory(ref task, (dynamic)commserv);
        }

        public static void TransferMediaVTData(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            commnet.TransferMediaVTData(ref task, (dynamic)commserv);
        }

        public static void TransferActionVTData(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            commnet.TransferActionVTData(ref task, (dynamic)commserv);
        }

        public static void TransferEventsData(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            commnet.TransferEventsData(ref task, (dynamic)commserv);
        }

        public static void TransferSRMData(ref Task task, CommServDatabase commserv, CommNetDatabase commnet, SRMDatabase srm)
        {
            // Only this step also passes the SRM database along.
            commnet.TransferSRMData(ref task, (dynamic)commserv, srm);
        }
    }
}
