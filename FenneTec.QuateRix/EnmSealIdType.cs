/*
 * Assigns seal kinds fixed codes 46 to 76, in lettered families whose letters do not follow
 * numeric order.
 */
namespace FenneTec.QuateRix
{
    /// <summary>
    /// 印章类型
    /// </summary>
    public enum enmSealIdType
    {
         /// <summary>
         /// Codes 48 and 49 are unused; for example, MONTH_H is 47 while MONTH_A is 50.
         /// </summary>
         CITY=46,
         FREE_A=65,
         FREE_B=62,
         FREE_C=66,
         FREE_D=67,
         MONTH_A=50,
         MONTH_B=59,
         MONTH_C=60,
         MONTH_D=61,
         MONTH_E=64,
         MONTH_F=63,
         MONTH_G=68,
         MONTH_H=47,
         PREPAYMENT_A=51,
         PREPAYMENT_B=52,
         PREPAYMENT_C=53,
         PREPAYMENT_D=58,
         PREPAYMENT_E=73,
         PREPAYMENT_F=74,
         PREPAYMENT_G=75,
         PREPAYMENT_H=76,
         TEMP_A=54,
         TEMP_B=55,
         TEMP_C=56,
         TEMP_D=57,
         TEMP_E=69,
         TEMP_F=70,
         TEMP_G=71,
         TEMP_H=72

    }
}
