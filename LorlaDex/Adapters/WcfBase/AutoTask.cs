/*
 * Holds a scheduled service's ID, cron text and name, plus a start time that takes the current
 * time the first time it is read while still unset.
 */
using System;

namespace LorlaDex.Adapters.WcfBase
{
    public class AutoTask
    {
        public string ServiceID { get; set; }
        public string Cron { get; set; }
        public string ServiceName { get; set; }   
        public DateTime StartTime 
        {
            get 
            {
                // MinValue marks an unset time, so assigning MinValue makes the next read stamp
                // DateTime.Now again.
                if (m_startTime == DateTime.MinValue)
                {
                    m_startTime = DateTime.Now;
                }

                return m_startTime;
            }
            set 
            {
                m_startTime = value;
            } 
        }

        private DateTime m_startTime = DateTime.MinValue;
    }
}
