/*
 * Gives each product kind a fixed integer code; codes run from 0 to 36 with gaps.
 */
namespace FenneTec.QuateRix
{
    /// <summary>
    /// 产品类型
    /// </summary>
    public enum enmProductType
    {
        RECO_MACHINE=0,
        DOOR_ACCESS=1,
        PARK_GUIDE_CLIENT=2,
        IP_GATE=3,
        CLOUD_H=4,
        CLOUD_C=5,
        G3=6,
        JSDS=7,
        PARK_GUIDE_CONTROLLER=8,
        NET_LED_SCREEN=9,
        /// <summary>
        /// Numbering jumps from 9 to 16 here; 10 to 15, 18, 26 to 31 and 33 are unassigned.
        /// </summary>
        PARK_LORLADEX=16,
        DOOR_LORLADEX=17,
        PARK_CONTROLLER3536=19,
        SELF_PAY_MACHINE=20,
        VOIP_DOOR=21,
        SECRET_KEY_MIS=22,
        VIDEO_CLIENT=23,
        DRCODE_SCANNER=24,
        BLUETOOTH_READER = 25,
        PARK_GUID_MIS = 32,
        SENCE_GATEWAY = 34,
        AUTO_TEST_TOOL = 35,
         SMART_GUID_CAMERA = 36
    }
}
