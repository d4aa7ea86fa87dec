/*
 * Caches EnterInfo records by string key in a static, lock-guarded dictionary. The first value
 * stored for a key is kept until Remove is called, and GetByDeviceId finds the most recent entry
 * for a parking controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorlaDex.Entities.EnterOutManage;

namespace LorlaDex.UseCases.EnterOutManage
{
    public static class EnterBacklogCache
    {
        private static Dictionary<string, EnterInfo> m_cache = new Dictionary<string, EnterInfo>();

        private static readonly object m_syncObject = new Object();

        public static void Set(string key, EnterInfo value)
        {
            lock (m_syncObject)
            {
                // Duplicate keys are ignored, so a record cannot be replaced without a Remove
                // first.
                if (!m_cache.ContainsKey(key))
                {
                    m_cache.Add(key, value);
                }
            }
        }

        public static EnterInfo Get(string key)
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

        public static EnterInfo GetByDeviceId(uint deviceId)
        {
            lock (m_syncObject)
            {
                // Ordering by EnterTime, newest first, makes the latest matching entry for the
                // controller win. Entries whose Plate is "未识别" are excluded, and no match yields
                // null.
                EnterInfo backlog = m_cache.OrderByDescending(x => x.Value.EnterTime).FirstOrDefault(x => x.Value.ParkingController.ID == deviceId && x.Value.Plate != "未识别").Value;
                if (backlog != null)
                {
                    return backlog;
                }
                return null;
            }
        }
    }
}
