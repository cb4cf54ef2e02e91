/*
 * Constants for the importer: the per-packet job and drive limits that ResetValues uses as
 * defaults, one agent tag, and numeric release IDs.
 */
namespace ImportCommServDB
{
    class GalaxyConstants
    {
        public const int MAX_JOB_PER_PACKET_COUNT = 1000;
        public const int MAX_DRV_PER_PACKET_COUNT = 1000;

        //TAGS corresponding to Agents
        public enum Agents
        {
            CV_APPTYPE_QNET_AGENT = 0
        };

        //release IDs
        public enum Releases
        {
            SIM_ID_GX_REL42 = 8,
            SIM_ID_GX_REL50 = 9,
            SIM_ID_GX_REL59 = 10,
            SIM_ID_GX_REL61 = 11,
            SIM_ID_GX_REL70 = 12,
            SIM_ID_GX_REL80 = 13,
            SIM_ID_GX_REL90 = 14,
            SIM_ID_GX_REL100 = 15
        };
    }
}
