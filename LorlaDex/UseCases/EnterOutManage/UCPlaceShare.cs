/*
 * Decides how a shared parking place's time window applies to a stay. On entry,
 * CarInBeforeShareTime clears the share flag when the car arrives before the share start date or
 * before the daily start time minus the buffer. On exit, IsShareOverTime works out the end of the
 * share window and compares the exit time against it plus the buffer. It records the outcome on
 * the PlaceShareInfo attached to the entry. IsCarCanStay maps the share rule to allowed weekdays
 * and feeds the day-by-day walk used when start and end times are equal.
 */
using LorlaDex.Entities.EnterOutManage;
using LorlaDex.Entities.EnterOutManage.ValidationManage;
using System;
using System.Collections.Generic;


namespace LorlaDex.UseCases.EnterOutManage
{
    public class UCPlaceShare
    {
        private IPlaceShareManager m_placeShareManager;
        public UCPlaceShare(IPlaceShareManager placeShareManager)
        {
            this.m_placeShareManager = placeShareManager;
        }

        /// <summary>
        /// 添加车位共享信息
        /// </summary>
        /// <param name="placeShareInfo"></param>
        /// <returns></returns>
        public bool AddPlaceShare(PlaceShareInfo placeShareInfo)
        {
            return m_placeShareManager.AddPlaceShare(placeShareInfo);
        }

        /// <summary>
        /// 修改车位共享信息
        /// </summary>
        /// <param name="placeShareInfo"></param>
        /// <returns></returns>
        public bool UpdatePlaceShare(PlaceShareInfo placeShareInfo)
        {
            return m_placeShareManager.UpdatePlaceShare(placeShareInfo);
        }

        /// <summary>
        /// 判断车位是否共享
        /// </summary>
        /// <param name="enterInfo"></param>
        public void IsCarPlaceShare(EnterInfo enterInfo)
        {
            // Delegates entirely to the static validation helper, which works on the entry info it
            // is given.
            PlaceShareValidationManager.IsCarPlaceShare(enterInfo);
        }

        /// <summary>
        /// 出场时判断车辆是否超时
        /// </summary>
        /// <param name="outInfo"></param>
        /// <returns></returns>
        public bool IsShareOverTime(OutInfo outInfo)
        {
            bool bShare = false;
            EnterInfo enterInfo = outInfo.EnterInfo;
            PlaceShareInfo placeShareInfo = enterInfo.PlaceShareInfo;

            DateTime shareEndTime = new DateTime(1970, 1, 1);

            CalcShareStartTimeAndEndTime(outInfo, out shareEndTime);
            int bufferMinutes = placeShareInfo.BufferMinutes;
            
            // An exit counts as overtime only when it is strictly later than the window's end plus
            // the buffer. With an end of 18:00 and a 15-minute buffer, leaving at 18:10 is Normal
            // and leaving at 18:20 is a timeout.
            if (outInfo.OutTime > shareEndTime.AddMinutes(bufferMinutes))
            {
                placeShareInfo.CalcFreeStartTime = shareEndTime;
                placeShareInfo.PlaceShareEvent = enumPlaceShareEvent.PlaceShareTimeout;
                bShare = true;
            }
            else
            {
                // Both branches store the window end as the point from which free or normal
                // charging is calculated; only the event type differs.
                placeShareInfo.CalcFreeStartTime = shareEndTime;
                placeShareInfo.PlaceShareEvent = enumPlaceShareEvent.Normal;
                bShare = false;
            }
            return bShare;

        }


        /// <summary>
        /// 计算车辆停车时长的共享结束时间
        /// </summary>
        /// <param name="outInfo">出场信息</param>
        /// <param name="shareEndTime">共享结束时间</param>
        private void CalcShareStartTimeAndEndTime(OutInfo outInfo, out DateTime shareEndTime)
        {
            //当前需要循环判断的
            PlaceShareInfo placeShareInfo = outInfo.EnterInfo.PlaceShareInfo;
            DateTime enterTime = outInfo.EnterInfo.EnterTime;
            DateTime outTime = outInfo.OutTime;

            shareEndTime = new DateTime(1970, 1, 1);

            // StartTime and EndTime are compared as whole DateTime values. When start is earlier,
            // the window ends on the entry day at EndTime's time of day, for example entry at
            // 10:15 with EndTime 18:00 gives 18:00 that day.
            if (placeShareInfo.StartTime < placeShareInfo.EndTime)
            {
                shareEndTime = AddTime(enterTime, placeShareInfo.EndTime);
            }
            else if (placeShareInfo.StartTime > placeShareInfo.EndTime)
            {
                // When start is later than end the window runs past midnight, so the end is
                // EndTime's time of day on the day after entry: entry at 22:00 with EndTime 07:00
                // gives 07:00 the next morning.
                shareEndTime = AddTime(enterTime.AddDays(1), placeShareInfo.EndTime);
            }
            else if (placeShareInfo.StartTime == placeShareInfo.EndTime)
            {
                DateTime currentTime = new DateTime(1970, 1, 1, outTime.Hour, outTime.Minute, outTime.Second);

                #region 从进场开始到出场为止循环判断 知道碰上规则时间 计算实际的结束时间

                // With equal start and end, the loop walks each calendar day from the entry date
                // to the exit date inclusive. A stay entering on day D and leaving on day D+2
                // checks D, D+1 and D+2, and each day that is allowed moves the search to the next
                // day.
                int iDay = (outTime.Date - enterTime.Date).Days;
                for (int i = 0; i <= iDay; i++)
                {
                    DateTime nextDate = enterTime.Date.AddDays(i);
                    // A day after the share EndDate is never accepted, so the window ends on that
                    // day even if the weekday rule would allow it.
                    if (nextDate <= placeShareInfo .EndDate)
                    {
                        //判断共享规则是否匹配
                        if (IsCarCanStay(placeShareInfo, nextDate))
                        {
                            continue;
                        }
                    }

                    // The first day that is not allowed ends the window at EndTime's time of day
                    // on that day. If every day is allowed, the end falls on the exit date at
                    // EndTime's time of day.
                    shareEndTime = AddTime(nextDate, placeShareInfo.EndTime);
                    return;
                }

                //停车期间每天都可停留
                shareEndTime = AddTime(outTime, placeShareInfo.EndTime);
                #endregion
            }
        }

        /// <summary>
        /// 恢复时间
        /// </summary>
        /// <param name="desTime"></param>
        /// <param name="sourTime"></param>
        /// <returns></returns>
        private DateTime AddTime(DateTime desTime, DateTime sourTime)
        {
            // Keeps only the date of desTime and adds the hour, minute and second of sourTime,
            // dropping sourTime's date and milliseconds. A desTime of 10:15 on day D and a
            // sourTime of 18:30:05 give 18:30:05 on day D.
            DateTime now = desTime.Date;
            DateTime time = now.AddHours(sourTime.Hour);
            return time.AddMinutes(sourTime.Minute).AddSeconds(sourTime.Second);
        }

        /// <summary>
        /// 车辆进场时 判断车辆启用时间还没有开始
        /// </summary>       
        public bool CarInBeforeShareTime(EnterInfo enterinfo)
        {
            bool bShare = false;
            // The manager is called first with the entry info; the check below then reads the
            // PlaceShareInfo on the entry and only acts when its share flag is set.
            this.m_placeShareManager.IsEnterBeforStartTime(enterinfo);
            PlaceShareInfo placeinfo = enterinfo.PlaceShareInfo;
            if (placeinfo.PlaceShareFlag)
            {
                DateTime shareStartTime;
                DateTime now = enterinfo.EnterTime;
                DateTime time = AddTime(now.Date, placeinfo.StartTime);
                // The start is pulled earlier by the buffer. With a StartTime of 08:00 and a
                // 10-minute buffer the cut-off is 07:50, so an entry at 07:45 clears the flag and
                // returns true.
                shareStartTime = time.AddMinutes(-placeinfo.BufferMinutes);
                // Entering on a date before the share's StartDate also clears the flag, whatever
                // the time of day.
                if (enterinfo.EnterTime.Date < placeinfo.StartDate)
                {
                    placeinfo.PlaceShareFlag = false;
                    bShare = true;
                }
                else if (enterinfo.EnterTime < shareStartTime)
                {
                    placeinfo.PlaceShareFlag = false;
                    bShare = true;
                }
             
                return bShare;
            }          
            return bShare;
        }

        /// <summary>
        /// 判断车辆规则匹配到星期几啊 返回true表示车辆可以停留false不可以停留
        /// </summary>               
        public bool IsCarCanStay(PlaceShareInfo info, DateTime shareEndDate)
        {
            // ShareRule 0 allows only Saturday and Sunday, 1 allows every day, and any other value
            // allows Monday to Friday. For example, a Wednesday gives false under rule 0 and true
            // under rule 2.
            DayOfWeek week = shareEndDate.DayOfWeek;          
            bool flag = false;
            //仅周末共享
            if (info.ShareRule == 0)
            {
                if (week == DayOfWeek.Saturday || week == DayOfWeek.Sunday)
                {
                    flag = true;
                }
                return flag;
            }
            //每天
            else if (info.ShareRule==1)
            {             
                return true;
            }
            if (week == DayOfWeek.Monday || week == DayOfWeek.Tuesday || week == DayOfWeek.Wednesday || week ==
                      DayOfWeek.Thursday || week == DayOfWeek.Friday)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// 返回所有共享车位信息
        /// </summary>
        /// <returns></returns>
        public List<PlaceShareInfo> GetAllPlaceShareInfo()
        {
            return m_placeShareManager.GetAllPlaceShareInfo();
        }
        
          /// <summary>
        /// 进场界面的管理
        /// </summary>
        /// <param name="placeRule"></param>
        /// <param name="shareEndDate"></param>
        /// <returns></returns>
        public  bool IsCarCanStay(int placeRule, DateTime shareEndDate)
        {
            // Only ShareRule is set on the temporary info, which is all the weekday check reads.
            PlaceShareInfo placeShareInfo = new PlaceShareInfo();
            placeShareInfo.ShareRule = placeRule;
            return IsCarCanStay(placeShareInfo, shareEndDate);
        }
    }

}
