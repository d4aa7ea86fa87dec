/*
 * Decides whether a set meal applies at the current moment, using its weekday flags and its
 * effective time window.
 */
using System;

using LorlaDex.Entities.Maintainance;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCEnterOutUtility
    {
        /// <summary>
        /// 检查计时套餐是否在有效时间内
        /// </summary>
        /// <param name="mealInfo"></param>
        /// <returns></returns>
        public bool CheckPeriod(SetMealInfo mealInfo)
        {
            DayOfWeek Day = DateTime.Now.DayOfWeek;
            string[] DaySets;
            if (mealInfo.Week != null)
            {
                // The string is split on ';' and indexed by DayOfWeek, so Sunday is element 0;
                // fewer than seven parts, or any text other than exactly "True", fails the day
                // check.
                DaySets = mealInfo.Week.GetWeekInfoString().Split(';');

                if (DaySets.Length >= 7 && DaySets[(int)Day] == "True")
                {
                    // Both bounds are inclusive, and a missing Week or EffectiveTime gives false.
                    if (mealInfo.EffectiveTime != null && DateTime.Now >= mealInfo.EffectiveTime.StartTimeDtm && DateTime.Now <= mealInfo.EffectiveTime.EndTimeDtm)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
