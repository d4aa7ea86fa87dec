/*
 * Names maintenance warning kinds with fixed integer codes, using every value from 1 to 19 exactly
 * once.
 */
namespace FenneTec.QuateRix
{
    public enum enmMaintainWarningType
    { 
         /// <summary>
         /// Members are sorted by name, not value; C# accepts a repeated value silently, making two
         /// names aliases.
         /// </summary>
         CAMARA_MAINTAIN_INFO        = 8,
    CARD_MACHINE_TRANS_INFO     = 10,
    CLEAR_DUST_INFO             = 7,
    DETECT_LINE_CHECK_INFO      = 12,
    DEVICE_BILL_RECYCLE_INFO  = 16,
    DEVICE_COIN_ACCEPTOR_INFO = 17,
    DEVICE_OVERTIME_INFO        = 6,
    DEVICE_PAYOUT_10_INFO       = 18,
    DEVICE_PAYOUT_5_INFO        = 19,
    DEVICE_PRINTER_INFO         = 13,
    DEVICE_QRCODE_INFO          = 14,
    DEVICE_UPSPOWER_INFO        = 15,
    ELECTRONIC_CONTROL_INFO     = 2,
    FILLLIGHT_MAINTAIN_INFO     = 9,
    LINE_TOUCH_INFO             = 1,
    MACHINE_OILING_INFO         = 4,
    MACHINE_OVERLOAD_INFO       = 5,
    SPRING_INFO                 = 3,
    TICKET_MACHINE_INFO         = 11,
    }
}
