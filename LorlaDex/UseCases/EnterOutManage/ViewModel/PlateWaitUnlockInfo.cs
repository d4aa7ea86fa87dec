/*
 * A plain holder with no logic for plate, entry and exit record ids, an unsigned exit device id
 * and a count-down flag.
 */
namespace LorlaDex.UseCases.EnterOutManage.ViewModel
{
    public class PlateWaitUnlockInfo
    {
        public string Plate { get; set; }
        public string EnterRecordId { get; set; }
        public string OutRecordId { get; set; }
        public uint OutDeviceId { get; set; }
        public bool NeedCountDown { get; set; }
    }
}
