/*
 * Keeps a process-wide, lock-guarded map from string keys to OutInfo records, with lookups by key,
 * by parking controller ID or by enter record ID. Set only adds when the key is absent, so the
 * first value stored under a key stays until Remove is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorlaDex.Entities.EnterOutManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    public static class ChargeBacklog
    {
        /// <summary>
        /// Static and shared by every caller; each read and write goes through m_syncObject.
        /// </summary>
        private static Dictionary<string, OutInfo> m_cache = new Dictionary<string, OutInfo>();

        private static readonly object m_syncObject = new Object();

        public static void Set(string key, OutInfo value)
        {
            lock (m_syncObject)
            {
                // A second Set with an existing key is ignored rather than overwriting the stored
                // record.
                if (!m_cache.ContainsKey(key))
                {
                    m_cache.Add(key, value);
                }
            }
        }

        public static OutInfo Get(string key)
        {
            lock (m_syncObject)
            {
                if (m_cache.ContainsKey(key))
                {
                    return m_cache[key];
                }
                return null;
            }
        }

        public static void Remove(string key)
        {
            lock (m_syncObject)
            {
                m_cache.Remove(key);
            }
        }

        public static OutInfo GetByDeviceId(uint deviceId)
        {
            lock (m_syncObject)
            {
                // Sorting by OutTime newest first means the latest entry wins when several match
                // this controller. Entries whose Plate is "未识别" are skipped, and no match gives
                // null.
                OutInfo backlog = m_cache.OrderByDescending(x => x.Value.OutTime).FirstOrDefault(x => x.Value.ParkingController.ID == deviceId && x.Value.Plate != "未识别").Value;
                if (backlog != null)
                {
                    return backlog;
                }
                return null;
            }
        }

        public static OutInfo GetByEnterRecordId(string recordid)
        {
            lock (m_syncObject)
            {
                // Same ordering and plate filter as GetByDeviceId, but matched on the enter
                // record's ID.
                OutInfo backlog = m_cache.OrderByDescending(x => x.Value.OutTime).FirstOrDefault(x => x.Value.EnterInfo.ID == recordid && x.Value.Plate != "未识别").Value;
                if (backlog != null)
                {
                    return backlog;
                }
                return null;
            }
        }
    }
}
