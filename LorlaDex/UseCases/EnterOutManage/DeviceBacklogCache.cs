/*
 * Holds one VehiclePassInfo per device ID in a static dictionary behind a single lock. Unlike the
 * other backlog caches, Set replaces an existing entry, so each device keeps only its latest
 * value.
 */
using System;
using System.Collections.Generic;

namespace LorlaDex.UseCases.EnterOutManage
{
    public class DeviceBacklogCache
    {
        private static Dictionary<uint, VehiclePassInfo> m_cache = new Dictionary<uint, VehiclePassInfo>();

        private static readonly object m_syncObject = new Object();

        public static void Set(uint key, VehiclePassInfo value)
        {
            lock (m_syncObject)
            {
                if (!m_cache.ContainsKey(key))
                {
                    m_cache.Add(key, value);
                }
                else
                {
                    // Overwriting keeps only the most recent pass for this device.
                    m_cache[key] = value;
                }
            }
        }

        public static VehiclePassInfo Get(uint key)
        {
            lock (m_syncObject)
            {
                // A missing key returns null instead of throwing.
                if (m_cache.ContainsKey(key))
                {
                    return m_cache[key];
                }
                return null;
            }
        }

        public static void Remove(uint key)
        {
            lock (m_syncObject)
            {
                m_cache.Remove(key);
            }
        }

    }
}
